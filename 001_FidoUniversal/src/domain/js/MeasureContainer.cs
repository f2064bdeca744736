/*
 * Wraps a list of SamplerMonitor entries; the list stays null until assigned.
 */
using System.Collections.Generic;


namespace FidoUniversal.domain.js
{
    public class MeasureContainer
    {
        public List<SamplerMonitor> listSamplers;
    }
}
