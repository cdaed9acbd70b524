/*
 * Gives each value of enum T a FunctionEncapsulation handler list, built in the constructor, so
 * callers can subscribe, unsubscribe and fire handlers by enum value or by raw number. Each value
 * is used directly as an array index, so the values of T must run from 0 to count minus 1.
 */
using System;
using System.Runtime.CompilerServices;

namespace ly
{
    public class EventCtrlForBindEx<T> where T : IComparable
    {
        private FunctionEncapsulation[] mkFunctionList = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventCtrlForBindEx()
        {
            this.BindEvents();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected FunctionEncapsulation BindEvent(int iEvent)
        {
            FunctionEncapsulation kFunctionEncapsulation = new FunctionEncapsulation();
            mkFunctionList[iEvent] = kFunctionEncapsulation;
            return kFunctionEncapsulation;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SubscribeEvent(T kEvent, FunctionEncapsulation.FunctionCallback kFunc)
        {
            // Unboxing to int needs T to be an enum whose underlying type is int; any other type
            // throws InvalidCastException.
            int iEvent = (int)((object)kEvent);
            this.mkFunctionList[iEvent].AddFunc_S(kFunc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnSubscribeEvent(T kEvent, FunctionEncapsulation.FunctionCallback kProcessFunc)
        {
            this.mkFunctionList[(int)((object)kEvent)].RemoveFunc(kProcessFunc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BindEvents()
        {
            Array kEnumNames = Enum.GetValues(typeof(T));
            this.mkFunctionList = new FunctionEncapsulation[kEnumNames.Length];

            foreach (int iEvent in kEnumNames)
            {
                this.mkFunctionList[iEvent] = this.BindEvent(iEvent);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FireEvent(uint uiEvent, object kArgs)
        {
            this.mkFunctionList[uiEvent].Call(kArgs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FireEvent(T kEvent, object kArgs)
        {
            this.FireEvent((uint)(int)((object)kEvent), kArgs);
        }
    }
}
