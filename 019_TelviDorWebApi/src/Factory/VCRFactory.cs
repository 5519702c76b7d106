/*
 * Picks one IVCRProvider by its VCRType, from every provider the container injects as a
 * collection.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.WebApi.Services;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TelviDor.WebApi.Factory
{
    public class VCRFactory
    {
        private readonly IEnumerable<IVCRProvider> _services;

        public VCRFactory(IEnumerable<IVCRProvider> vCRServices)
        {
            _services = vCRServices;
        }

        public IVCRProvider GetVCRService(VCRType vCRType)
        {
            // The first match wins when types repeat; no match throws NotSupportedException rather
            // than returning null.
            return _services.FirstOrDefault(e => e.VCRType == vCRType) ?? throw new NotSupportedException();
        }
    }
}
