// Stands in for UnityEngine.ParticleSystem: counts the particles emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public int emittedCount;

        public void Emit(int count)
        {
            emittedCount += count;
        }
    }
}
