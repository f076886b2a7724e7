// STAND-IN for the XNA Skinned Model runtime (namespace SkinnedModel: SkinningData, AnimationClip,
// Keyframe, AnimationPlayer), which is not available. Written from what
// Models.SkinnedModelGameComponent calls: a model's Tag holds a SkinningData (clips by name, bind
// pose, inverse bind pose, skeleton hierarchy), read by SkinningDataReader below; AnimationPlayer
// plays one clip at a time and yields the skin transforms. Keyframes are stepped, not blended.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SkinnedModel
{
    /// <summary>One bone's local transform from a given time of a clip on.</summary>
    public class Keyframe
    {
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        public int Bone { get; private set; }
        public TimeSpan Time { get; private set; }
        public Matrix Transform { get; private set; }
    }

    /// <summary>A named motion: its length and its keyframes, sorted by time.</summary>
    public class AnimationClip
    {
        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }

        public TimeSpan Duration { get; private set; }
        public List<Keyframe> Keyframes { get; private set; }
    }

    /// <summary>What a skinned model carries in Model.Tag.</summary>
    public class SkinningData
    {
        public SkinningData(Dictionary<string, AnimationClip> animationClips, List<Matrix> bindPose,
                            List<Matrix> inverseBindPose, List<int> skeletonHierarchy)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }

        public Dictionary<string, AnimationClip> AnimationClips { get; private set; }
        /// <summary>Each bone's local transform when no clip moves it.</summary>
        public List<Matrix> BindPose { get; private set; }
        /// <summary>Each bone's inverse absolute transform in the bind pose.</summary>
        public List<Matrix> InverseBindPose { get; private set; }
        /// <summary>Each bone's parent index (-1 for the root); a parent comes before its children.</summary>
        public List<int> SkeletonHierarchy { get; private set; }
    }

    /// <summary>
    /// Reads a SkinningData from an .xnb ("SkinnedModel.SkinningDataReader, TagGame"):
    /// clip count, then per clip name, duration ticks (Int64), keyframe count and per keyframe
    /// bone (Int32), time ticks (Int64), matrix; then the bind pose and inverse bind pose
    /// (count + matrices) and the hierarchy (count + Int32 parents).
    /// </summary>
    public class SkinningDataReader : ContentTypeReader<SkinningData>
    {
        protected override SkinningData Read(ContentReader input, SkinningData existingInstance)
        {
            var clips = new Dictionary<string, AnimationClip>();
            int clipCount = input.ReadInt32();
            for (int i = 0; i < clipCount; i++)
            {
                string name = input.ReadString();
                TimeSpan duration = TimeSpan.FromTicks(input.ReadInt64());
                int keyCount = input.ReadInt32();
                var keys = new List<Keyframe>(keyCount);
                for (int k = 0; k < keyCount; k++)
                {
                    int bone = input.ReadInt32();
                    TimeSpan time = TimeSpan.FromTicks(input.ReadInt64());
                    keys.Add(new Keyframe(bone, time, input.ReadMatrix()));
                }
                clips[name] = new AnimationClip(duration, keys);
            }
            List<Matrix> bindPose = ReadMatrices(input);
            List<Matrix> inverseBindPose = ReadMatrices(input);
            var hierarchy = new List<int>();
            int boneCount = input.ReadInt32();
            for (int i = 0; i < boneCount; i++)
                hierarchy.Add(input.ReadInt32());
            return new SkinningData(clips, bindPose, inverseBindPose, hierarchy);
        }

        static List<Matrix> ReadMatrices(ContentReader input)
        {
            int count = input.ReadInt32();
            var list = new List<Matrix>(count);
            for (int i = 0; i < count; i++)
                list.Add(input.ReadMatrix());
            return list;
        }
    }

    /// <summary>
    /// Plays one clip on a skeleton. Update moves the clip time (wrapping it when looping,
    /// stopping at the end otherwise), poses the bones from the keyframes up to that time, and
    /// builds world (bone * parent * root) and skin (inverse bind pose * world) transforms.
    /// </summary>
    public class AnimationPlayer
    {
        readonly SkinningData skinningData;
        readonly Matrix[] boneTransforms;
        readonly Matrix[] worldTransforms;
        readonly Matrix[] skinTransforms;
        int nextKeyframe;

        public AnimationPlayer(SkinningData skinningData)
        {
            this.skinningData = skinningData;
            int count = skinningData.BindPose.Count;
            boneTransforms = new Matrix[count];
            worldTransforms = new Matrix[count];
            skinTransforms = new Matrix[count];
            skinningData.BindPose.CopyTo(boneTransforms);
        }

        /// <summary>The clip playing, or null (bind pose).</summary>
        public AnimationClip CurrentClip { get; private set; }

        /// <summary>Time into the current clip, 0..Duration.</summary>
        public TimeSpan CurrentTime { get; private set; }

        /// <summary>Starts clip from its beginning.</summary>
        public void StartClip(AnimationClip clip)
        {
            CurrentClip = clip;
            CurrentTime = TimeSpan.Zero;
            Rewind();
        }

        /// <summary>Advances the clip by elapsed (may be zero) and rebuilds all transforms.</summary>
        public void Update(TimeSpan elapsed, bool loop, Matrix rootTransform)
        {
            AnimationClip clip = CurrentClip;
            if (clip != null)
            {
                long duration = clip.Duration.Ticks;
                long time = CurrentTime.Ticks + elapsed.Ticks;
                if (loop && duration > 0)
                    time = ((time % duration) + duration) % duration;
                else
                    time = Math.Clamp(time, 0, duration);

                if (time < CurrentTime.Ticks)
                    Rewind();
                CurrentTime = TimeSpan.FromTicks(time);

                List<Keyframe> keys = clip.Keyframes;
                while (nextKeyframe < keys.Count && keys[nextKeyframe].Time <= CurrentTime)
                {
                    Keyframe key = keys[nextKeyframe++];
                    boneTransforms[key.Bone] = key.Transform;
                }
            }

            for (int bone = 0; bone < worldTransforms.Length; bone++)
            {
                int parent = skinningData.SkeletonHierarchy[bone];
                worldTransforms[bone] = boneTransforms[bone] * (parent < 0 ? rootTransform : worldTransforms[parent]);
                skinTransforms[bone] = skinningData.InverseBindPose[bone] * worldTransforms[bone];
            }
        }

        /// <summary>The skin transforms of the last Update (the same array every time).</summary>
        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }

        void Rewind()
        {
            skinningData.BindPose.CopyTo(boneTransforms);
            nextKeyframe = 0;
        }
    }
}
