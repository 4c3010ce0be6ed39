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
            ParticleList deadList = new ParticleList();

            foreach (Particle label in this)
                if (label.Life == 0)
                    deadList.Add(label);

            return deadList;
        }

        /// <summary>
        /// Destroys all particles in the particle list.
        /// </summary>
        public void DestroyAll()
        {
            foreach (Particle label in this)
                label.IsoObject.Destroy();
        }

        /// <summary>
        /// Updates all particles in the particle list.
        /// </summary>
        public void Update()
        {
            foreach (Particle label in this)
                label.Update();
        }
    }
}
