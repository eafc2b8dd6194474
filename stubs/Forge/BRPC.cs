// Stands in for Forge Networking's [BRPC] attribute: marks a method that RPC may call by name.
using System;

namespace BeardedManStudios.Network
{
    [AttributeUsage(AttributeTargets.Method)]
    public class BRPC : Attribute
    {
    }
}
