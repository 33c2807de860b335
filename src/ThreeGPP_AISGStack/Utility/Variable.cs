/*
 * Pairs a value with a Type: the one-argument constructor takes the runtime type and throws on
 * null, while the other constructor stores whatever type it is given.
 */
using System;

namespace ThreeGPP_AISGStack.Utility
{
    public class Variable
    {
        public object Value { get; protected set; }
        public Type Type { get; protected set; }

        public Variable(object val)
        {
            Type = val.GetType();
            Value = val;
        }

        public Variable(Type t, object val)
        {
            Type = t;
            Value = val;
        }
    }
}
