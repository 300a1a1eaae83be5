// Stands in for WCF's contract attributes (ServiceContract, OperationContract, ServiceBehavior with
// InstanceContextMode): the served WCF packages lack the server side, so the stand-in ServiceHost and
// ChannelFactory in this folder read these attributes themselves.
using System;

namespace System.ServiceModel
{
    /// <summary>
    /// Marks an interface as a service contract.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public sealed class ServiceContractAttribute : Attribute
    {
        /// <summary>
        /// The contract's namespace.
        /// </summary>
        public string Namespace { get; set; }
    }

    /// <summary>
    /// Marks a method as an operation of its contract; only operations travel.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OperationContractAttribute : Attribute
    {
        /// <summary>
        /// True when the caller expects no reply; the stand-in carries only such calls.
        /// </summary>
        public bool IsOneWay { get; set; }
    }

    /// <summary>
    /// How many service objects serve the calls.
    /// </summary>
    public enum InstanceContextMode
    {
        Single
    }

    /// <summary>
    /// Describes how a service class is run.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceBehaviorAttribute : Attribute
    {
        /// <summary>
        /// Single: one object serves every call (the one given to ServiceHost).
        /// </summary>
        public InstanceContextMode InstanceContextMode { get; set; }
    }
}
