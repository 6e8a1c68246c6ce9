// Stand-in for the game: a model's list of named child transforms (a game type in the global namespace).

public class ChildLocator : MonoBehaviour
{
    [Serializable]
    public struct NameTransformPair
    {
        public string name;
        public Transform transform;
    }

    public NameTransformPair[] transformPairs = new NameTransformPair[0];

    public int FindChildIndex(string childName)
    {
        for (int i = 0; i < transformPairs.Length; i++)
        {
            if (transformPairs[i].name == childName)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>The child listed under that name, or null.</summary>
    public Transform FindChild(string childName)
    {
        int index = FindChildIndex(childName);
        return index >= 0 ? transformPairs[index].transform : null;
    }
}
