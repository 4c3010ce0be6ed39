using System.Collections.Generic;

namespace Melrivik.Objects
{
    public class ParticleList : List<Particle>
    {
        /// <summary>
        /// Gets a list of all particles that have a Life of 0.
        /// </summary>
        public ParticleList GetDeadList()
        {
            // Returns a separate list, so callers can remove dead particles from this one while
            // looping. Only a Life of exactly 0 counts.
            ParticleList deadList = new ParticleList();

            foreach (Particle particle in this)
                if (particle.Life == 0)
                    deadList.Add(particle);

            return deadList;
        }

        /// <summary>
        /// Destroys all particles in the particle list.
        /// </summary>
        public void DestroyAll()
        {
            // The particles stay in this list.
            foreach (Particle particle in this)
                particle.IsoObject.Destroy();
        }

        /// <summary>
        /// Updates all particles in the particle list.
        /// </summary>
        public void Update()
        {
            foreach (Particle particle in this)
                particle.Update();
        }
    }
}
