using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Backend.Tests.FaceRecognition031
{
    /// <summary>
    /// An object of a host interface (IPluginHost, the log manager, the analyst's tool set …) that
    /// records each call and answers it with the given function, or with a default value.
    /// </summary>
    internal class Recorder<T> : RealProxy where T : class
    {
        private readonly Func<string, object[], object> _answer;

        private Recorder(Func<string, object[], object> answer) : base(typeof(T))
        {
            _answer = answer ?? ((name, args) => null);
        }

        public List<(string Name, object[] Args)> Calls { get; } = new List<(string, object[])>();

        public T Object => (T)GetTransparentProxy();

        public static Recorder<T> Create(Func<string, object[], object> answer = null) => new Recorder<T>(answer);

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            lock (Calls)
                Calls.Add((call.MethodName, call.Args));
            object result = _answer(call.MethodName, call.Args);
            var type = ((MethodInfo)call.MethodBase).ReturnType;
            if (result == null && type.IsValueType && type != typeof(void))
                result = Activator.CreateInstance(type);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
