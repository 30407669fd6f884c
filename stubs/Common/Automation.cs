// Stand-in for the maker's torneTec.Common.Automation (not served by any registry): only what CoreAdapter calls.
namespace torneTec.Common.Automation
{
    using System;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Windows.Forms;

    public class STAInvoker
    {
        public delegate T STACallWrapper<T>();
        public delegate T STACallWrapper<T, T1>(T1 a1);
        public delegate T STACallWrapper<T, T1, T2>(T1 a1, T2 a2);
        public delegate void STACallWrapperVoid();
        public delegate void STACallWrapperVoid<T1>(T1 a1);
        public delegate void STACallWrapperVoid<T1, T2, T3, T4>(T1 a1, T2 a2, T3 a3, T4 a4);

        private readonly Thread m_Thread = Thread.CurrentThread;
        private readonly Control m_Control = new Control();

        public STAInvoker()
        {
            IntPtr handle = this.m_Control.Handle;
        }

        private object Invoke(Delegate call, params object[] args)
        {
            try
            {
                return this.m_Control.Invoke(call, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        public bool InvokeRequired
        {
            get { return Thread.CurrentThread != this.m_Thread; }
        }

        public T Call<T>(STACallWrapper<T> call)
        {
            return this.InvokeRequired ? (T)this.Invoke(call) : call();
        }

        public T Call<T, T1>(STACallWrapper<T, T1> call, T1 a1)
        {
            return this.InvokeRequired ? (T)this.Invoke(call, a1) : call(a1);
        }

        public T Call<T, T1, T2>(STACallWrapper<T, T1, T2> call, T1 a1, T2 a2)
        {
            return this.InvokeRequired ? (T)this.Invoke(call, a1, a2) : call(a1, a2);
        }

        public void Call(STACallWrapperVoid call)
        {
            if (this.InvokeRequired) this.Invoke(call); else call();
        }

        public void Call<T1>(STACallWrapperVoid<T1> call, T1 a1)
        {
            if (this.InvokeRequired) this.Invoke(call, a1); else call(a1);
        }

        public void Call<T1, T2, T3, T4>(STACallWrapperVoid<T1, T2, T3, T4> call, T1 a1, T2 a2, T3 a3, T4 a4)
        {
            if (this.InvokeRequired) this.Invoke(call, a1, a2, a3, a4); else call(a1, a2, a3, a4);
        }
    }

    public sealed class AutomationFlag : IDisposable
    {
        private static int s_Count;
        private bool m_Counted;

        public AutomationFlag(bool automated)
        {
            if (automated)
            {
                Interlocked.Increment(ref s_Count);
                this.m_Counted = true;
            }
        }

        public static bool IsAutomated
        {
            get { return Volatile.Read(ref s_Count) > 0; }
        }

        public void Dispose()
        {
            if (this.m_Counted)
            {
                this.m_Counted = false;
                Interlocked.Decrement(ref s_Count);
            }
        }
    }
}
