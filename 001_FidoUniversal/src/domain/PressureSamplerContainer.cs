/*
 * Keeps samplers of one PressureSampler type keyed by PressureSamplerID in a SortedDictionary, so
 * every listing comes out in ascending ID order. pushSampler adds or replaces by ID, getSampler
 * and removeSampler look up or drop one entry, and invalidate or clearSamplers empty the store.
 * Samplers copies the values into a new list, ActiveSamplers filters them on SamplerActive, and
 * ListSampler hands out the live dictionary itself.
 */
using FidoUniversal.domain.pressure;
using System.Collections.Generic;
using System.Linq;


namespace FidoUniversal.domain
{
    public class PressureSamplerContainer<T> where T : PressureSampler
    {
        private readonly IDictionary<int?, T> listSamplers;


        public PressureSamplerContainer()
        {
            this.listSamplers = new SortedDictionary<int?, T>();
            initialize();
        }

        private void initialize()
        {
            this.listSamplers.Clear();
        }

        public virtual void invalidate()
        {
            if (this.listSamplers.Count == 0)
                return;
            this.listSamplers.Clear();
        }

        /// <summary>
        /// Returns null when no sampler has that ID.
        /// </summary>
        public virtual T getSampler(int? samplerID)
        {
            T sampler = null;
            if (this.listSamplers != null && this.listSamplers.Count > 0
                    && this.listSamplers.ContainsKey(samplerID))
            {
                listSamplers.TryGetValue(samplerID, out sampler);
            }
            return sampler;
        }

        public virtual bool Empty
        {
            get { return this.listSamplers == null || this.listSamplers.Count == 0; }
        }

        public virtual int size()
        {
            if (this.listSamplers == null)
                return 0;
            return this.listSamplers.Count;
        }

        public virtual void clearSamplers()
        {
            if (this.listSamplers != null)
                this.listSamplers.Clear();
        }

        /// <summary>
        /// A null sampler is ignored. A sampler whose ID is already present replaces the stored
        /// one, so each ID appears once; a null ID is rejected by SortedDictionary with an
        /// exception.
        /// </summary>
        public virtual void pushSampler(T sampler)
        {
            if (sampler == null)
                return;

            this.listSamplers.Remove(sampler.PressureSamplerID);
            this.listSamplers[sampler.PressureSamplerID] = sampler;
        }

        public virtual void removeSampler(int? samplerID)
        {
            if (this.listSamplers != null && this.listSamplers.Count > 0)
            {
                this.listSamplers.Remove(samplerID);
            }
        }

        /// <summary>
        /// Changes made through this dictionary alter the container directly.
        /// </summary>
        public virtual IDictionary<int?, T> ListSampler
        {
            get { return this.listSamplers; }
        }

        /// <summary>
        /// Returns null, not an empty list, when nothing is stored, so callers must check before
        /// iterating.
        /// </summary>
        public virtual IList<T> Samplers
        {
            get
            {
                IList<T> samplers = null;
                if ((this.listSamplers != null) && (this.listSamplers.Values != null) && (this.listSamplers.Values.Count > 0))
                    samplers = this.listSamplers.Values.ToList();

                return samplers;
            }
        }

        /// <summary>
        /// Unlike Samplers, gives an empty list when nothing is stored or nothing is active.
        /// </summary>
        public virtual IList<T> ActiveSamplers
        {
            get
            {
                IList<T> activeSamplers = new List<T>();

                if (this.listSamplers != null && this.listSamplers.Count > 0)
                {
                    foreach (T sampler in this.listSamplers.Values)
                    {
                        if (sampler.SamplerActive)
                            activeSamplers.Add(sampler);
                    }
                }

                return activeSamplers;
            }
        }

        public virtual bool hasSamplers()
        {
            return this.listSamplers != null && this.listSamplers.Count > 0;
        }
    }
}
