using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Backend.Tests.CrowdCounter007
{
    /// <summary>
    /// A stand-in object for an interface of the host (IPluginHost, the analyst's tool set, the archive reader …):
    /// every call is recorded and answered by the given function (default values when it gives null).
    /// </summary>
    public class InterfaceFake<T> : RealProxy where T : class
    {
        private readonly Func<string, object[], object> _answer;

        public List<KeyValuePair<string, object[]>> Calls { get; } = new List<KeyValuePair<string, object[]>>();

        private InterfaceFake(Func<string, object[], object> answer) : base(typeof(T))
        {
            _answer = answer;
        }

        public static T Create(Func<string, object[], object> answer, out InterfaceFake<T> fake)
        {
            fake = new InterfaceFake<T>(answer ?? ((n, a) => null));
            return (T)fake.GetTransparentProxy();
        }

        public static T Create(Func<string, object[], object> answer = null)
        {
            return Create(answer, out _);
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            lock (Calls)
                Calls.Add(new KeyValuePair<string, object[]>(call.MethodName, call.Args));
            var result = _answer(call.MethodName, call.Args);
            var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            if (result == null && returnType.IsValueType && returnType != typeof(void))
                result = Activator.CreateInstance(returnType);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
