// Stands in for the Spine runtime's Skeleton, Bone, BoneData and ExposedList: a skeleton with a colour and bones looked up by name.
using UnityEngine;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items = new T[0];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length)
                System.Array.Resize(ref Items, Count * 2 + 4);
            Items[Count++] = item;
        }
    }

    public class BoneData
    {
        public string name;
        public bool InheritScale = true;

        public BoneData(string name) { this.name = name; }
    }

    /// <summary>A bone at the skeleton's origin; rotation and scale are kept but move nothing.</summary>
    public class Bone
    {
        public BoneData data;
        public BoneData Data { get { return data; } }
        public float Rotation;
        public float ScaleX = 1;
        public float worldX, worldY;
        public float WorldX { get { return worldX; } }
        public float WorldY { get { return worldY; } }

        public Bone(BoneData data) { this.data = data; }
    }

    public class Skeleton
    {
        public float r = 1, g = 1, b = 1, a = 1;
        public float R { get { return r; } set { r = value; } }
        public float G { get { return g; } set { g = value; } }
        public float B { get { return b; } set { b = value; } }
        public float A { get { return a; } set { a = value; } }

        public ExposedList<Bone> bones = new ExposedList<Bone>();

        public Skeleton() { FindBone("root"); }

        /// <summary>No skeleton data is loaded, so a bone is made the first time its name is asked for.</summary>
        public Bone FindBone(string boneName)
        {
            for (int i = 0; i < bones.Count; i++)
                if (bones.Items[i].data.name == boneName)
                    return bones.Items[i];
            var bone = new Bone(new BoneData(boneName));
            bones.Add(bone);
            return bone;
        }

        public void SetToSetupPose()
        {
            for (int i = 0; i < bones.Count; i++)
            {
                bones.Items[i].Rotation = 0;
                bones.Items[i].ScaleX = 1;
            }
        }

        public void SetColor(Color color)
        {
            r = color.r; g = color.g; b = color.b; a = color.a;
        }
    }
}
