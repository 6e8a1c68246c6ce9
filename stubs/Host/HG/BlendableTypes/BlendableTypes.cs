// Stand-in for the game (Risk of Rain 2): not the real code. Camera values that blend; they hold a value.

namespace HG.BlendableTypes
{
    public struct BlendableFloat
    {
        public float value;
        public float alpha;
        public static implicit operator BlendableFloat(float value) => new BlendableFloat { value = value, alpha = 1f };
    }

    public struct BlendableVector3
    {
        public Vector3 value;
        public float alpha;
        public static implicit operator BlendableVector3(Vector3 value) => new BlendableVector3 { value = value, alpha = 1f };
    }
}
