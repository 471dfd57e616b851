/*
 * Generic event arguments that carry one to three typed values, each arity extending the one
 * before so handlers expecting fewer values also accept richer arguments.
 */
namespace Valnonex.CUSTUtility.Core {
    
    public class EventArgs<T1> : System.EventArgs {

        public T1 Data;
        
        public EventArgs(T1 data) {
            Data = data;
        }
    }

    public class EventArgs<T1,T2> : EventArgs<T1> {
        
        public T2 Data2;
        
        /// <summary>
        /// The first value goes through the base constructor into Data.
        /// </summary>
        public EventArgs(T1 data1, T2 data2) : base(data1) {
            Data2 = data2;
        }
    }

    public class EventArgs<T1,T2,T3> : EventArgs<T1,T2> {

        public T3 Data3;
        
        public EventArgs(T1 data1, T2 data2, T3 data3) : base(data1, data2) {
            Data3 = data3;
        }
    }
}
