using System;
using System.Runtime.Serialization;

namespace GbConvert
{
    [Serializable()]
    public class GEDExn : Exception
    {
        public GEDExn() : base() { }
        public GEDExn(string message) : base(message) { }
        public GEDExn(string message, System.Exception inner) : base(message, inner) { }

        // A constructor is needed for serialization when an
        // exception propagates from a remoting server to the client.
        protected GEDExn(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
