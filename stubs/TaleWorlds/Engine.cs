// Stand-in for the game's API (TaleWorlds.Engine). The renderer is not rebuilt: a particle effect
// is written to the console with the skeleton that it is attached to.
using System;

namespace TaleWorlds.Engine
{
    public class Skeleton
    {
        internal readonly string OwnerName;

        internal Skeleton(string ownerName)
        {
            OwnerName = ownerName;
        }
    }

    public class ParticleSystem
    {
        public static ParticleSystem CreateParticleSystemAttachedToBone(string systemName, Skeleton skeleton, sbyte boneIndex, ref TaleWorlds.Library.MatrixFrame boneLocalFrame)
        {
            Console.WriteLine("Effect " + systemName + " on " + skeleton.OwnerName + "'s skeleton, bone " + boneIndex);
            return new ParticleSystem();
        }
    }
}
