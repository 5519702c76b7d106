/*
 * Json.NET converter that builds a TConcrete whenever a TInterface is deserialized, so
 * interface-typed members can be read; Json.NET then populates the new object.
 */
using System;
using Newtonsoft.Json.Converters;

namespace TelviDor.Shared.JsonConfig
{
    public class InterfaceConverter<TInterface, TConcrete> : CustomCreationConverter<TInterface>
        where TConcrete : TInterface, new()
    {
        public override TInterface Create(Type objectType)
        {
            return new TConcrete();
        }
    }
}
