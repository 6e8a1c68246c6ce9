// Stand-in for the Unity engine's Addressables: a load operation, always complete.

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        internal AsyncOperationHandle(T result)
        {
            Result = result;
        }

        public T Result { get; }

        public T WaitForCompletion() => Result;
    }
}
