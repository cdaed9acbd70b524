/*
 * Wraps a multicast callback that takes one object argument and offers add, duplicate-checked add,
 * remove and call-each-in-order. Two subclasses also store a bound argument so the callback can
 * later be invoked with no arguments, either as one delegate or as a list filled through AddFunc.
 */
using System;

namespace ly
{
    public class FunctionEncapsulation
    {
        public delegate void FunctionCallback(object kParam);
        public FunctionCallback mkFunction;

        /// <summary>
        /// Walks the current invocation list and refuses kFunc if an equal delegate (same target
        /// and method) is already there, logging an error instead of adding it a second time.
        /// </summary>
        public void AddFunc_S(FunctionCallback kFunc)
        {
            if (mkFunction != null)
            {
                foreach (Delegate kDelegate in mkFunction.GetInvocationList())
                {
                    FunctionCallback kFunction = (FunctionCallback)kDelegate;
                    if(kFunction == kFunc)
                    {
                        UnityEngine.Debug.LogError(string.Format("重复包含函数"));
                        return;
                    }
                }
            }

            
            mkFunction += kFunc;
        }

        public void AddFunc(FunctionCallback kFunc)
        {
            mkFunction += kFunc;
        }

        public void RemoveFunc(FunctionCallback kFunc)
        {
            mkFunction -= kFunc;
        }

        /// <summary>
        /// Invokes each entry of the invocation list in turn with the same argument; with no
        /// callbacks nothing runs.
        /// </summary>
        public void Call(Object kArgs)
        {
            if(mkFunction != null)
            {
                foreach (Delegate kDelegate in mkFunction.GetInvocationList())
                {
                    FunctionCallback kFunc = (FunctionCallback)kDelegate;
                    kFunc(kArgs);
                }
            }
        }
    }

    public class ParamBindFunction : FunctionEncapsulation
    {
        public object mkParam;
        /// <summary>
        /// Returns null instead of an object when kFunc is null, so callers must check the result.
        /// </summary>
        static public ParamBindFunction Bind(FunctionEncapsulation.FunctionCallback kFunc, object kParam)
        {
            return kFunc != null ? new ParamBindFunction(kFunc, kParam) : null;
        }

        protected ParamBindFunction(FunctionEncapsulation.FunctionCallback kFunc, object kParam)
        {
            mkFunction = kFunc;
            mkParam = kParam;
        }

        public virtual void Call()
        {
            mkFunction(mkParam);
        }
    }

    public class ParamBindFunctionEx : ParamBindFunction
    {
        public ParamBindFunctionEx()
            : base(null, null)
        {

        }
        public ParamBindFunctionEx(object kParam)
            : base(null, kParam)
        {

        }

        /// <summary>
        /// This subclass starts with no function, so callbacks are added through AddFunc or
        /// AddFunc_S and each receives mkParam; with none added, Call does nothing.
        /// </summary>
        public override void Call()
        {
            if (mkFunction != null)
            {
                foreach (Delegate kDelegate in mkFunction.GetInvocationList())
                {
                    FunctionCallback kFunc = (FunctionCallback)kDelegate;
                    kFunc(mkParam);
                }
            }
        }
    }
}
