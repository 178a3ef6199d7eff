// Stand-in for Unity's engine (UnityEngine): LayerMask and the project's layer table. Not the real engine;
// plain and small. Unity's built-in layers, then the game's layers from 8 up.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Ground", "GroundColliding", "Spikes", "Bike", "Character", "BikeExhaust"
        };

        private int mask;

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask m)
        {
            return m.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.mask = intVal;
            return m;
        }

        // -1 for an unknown name.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i].Length > 0 && names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
