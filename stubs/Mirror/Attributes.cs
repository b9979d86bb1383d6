// Stand-in for Mirror's code-generation attributes (markers only; there is no weaver), not Mirror's code.
using System;

namespace Mirror
{
    public class SyncVarAttribute : Attribute { public string hook; }
    public class CommandAttribute : Attribute { }
    public class ClientRpcAttribute : Attribute { public bool includeOwner = true; }
    public class TargetRpcAttribute : Attribute { }
    public class ServerAttribute : Attribute { }
    public class ClientAttribute : Attribute { }
    public class ServerCallbackAttribute : Attribute { }
    public class ClientCallbackAttribute : Attribute { }
}
