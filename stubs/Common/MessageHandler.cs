// Stand-in for the maker's torneTec.Common.MessageHandler (+ .DotNetAdapter, .MessageWrapper), not served by any
// registry: only what CoreAdapter calls. Every message shown is printed to Console.Out on one line; a question
// (a dialog with a choice) returns MessageHandlerBase.Answer, the answer the host was told to give.
namespace torneTec.Common.MessageHandler
{
    using System.Collections.Generic;

    public enum Severity
    {
        Information,
        Error,
        Question,
    }

    public enum DialogFormat
    {
        OnlyTitleAndOk,
        OnlyTitleAndClose,
        OnlyTitleAndOkCancel,
        OnlyTitleAndYesNo,
        OnlyTitleAndRetryCancel,
    }

    public enum DialogResultCode
    {
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
        DRC_YES = Yes,
    }

    public interface IMessage
    {
    }

    public class BaseMessage : IMessage
    {
        private readonly List<object> m_Parameters = new List<object>();

        public BaseMessage(Severity severity)
        {
            this.Severity = severity;
        }

        public Severity Severity { get; private set; }

        public string ModuleName { get; set; }

        public int MainModuleNumber { get; set; }

        public int SubModuleNumber { get; set; }

        public int MessageCode { get; set; }

        public DialogFormat DialogFormat { get; set; }

        internal bool IsQuestion
        {
            get { return this.DialogFormat != DialogFormat.OnlyTitleAndOk && this.DialogFormat != DialogFormat.OnlyTitleAndClose; }
        }

        public void AddParameter(object parameter)
        {
            this.m_Parameters.Add(parameter);
        }

        public override string ToString()
        {
            return (this.GetType().Name + " " + this.Severity + " " + this.MessageCode + ": " + string.Join("; ", this.m_Parameters))
                .Replace("\r", string.Empty).Replace("\n", " ");
        }
    }
}

namespace torneTec.Common.MessageHandler.DotNetAdapter
{
    using System;

    public class MessageHandlerBase
    {
        public static DialogResultCode Answer = DialogResultCode.Yes;

        private int m_MainModuleNumber;
        private int m_SubModuleNumber;
        private string m_ModuleName;

        internal static DialogResultCode Show(BaseMessage message)
        {
            DialogResultCode answer = message.IsQuestion ? Answer : DialogResultCode.OK;
            string text = answer == DialogResultCode.Yes ? "Yes" : answer.ToString();
            Console.Out.WriteLine("Message " + message + (message.IsQuestion ? " -> " + text : string.Empty));
            return answer;
        }

        public void InitializeMessageHandler(int mainModuleNumber, int subModuleNumber, string moduleName)
        {
            this.m_MainModuleNumber = mainModuleNumber;
            this.m_SubModuleNumber = subModuleNumber;
            this.m_ModuleName = moduleName;
        }

        public IMessage SubmitMessage(BaseMessage message, object context)
        {
            return message;
        }

        public object DisplayMessages(IMessage message, object owner, object context)
        {
            return Show((BaseMessage)message);
        }
    }
}

namespace torneTec.Common.MessageHandler.MessageWrapper
{
    using System;
    using torneTec.Common.MessageHandler.DotNetAdapter;

    public interface IContext
    {
        object Show();
    }

    public class MessageWrapper : IDisposable
    {
        public MessageWrapper(int mainModuleNumber, int subModuleNumber, string moduleName)
        {
            this.MainModuleNumber = mainModuleNumber;
            this.SubModuleNumber = subModuleNumber;
            this.ModuleName = moduleName;
        }

        public int MainModuleNumber { get; private set; }

        public int SubModuleNumber { get; private set; }

        public string ModuleName { get; private set; }

        public object Submit(BaseMessage message)
        {
            return MessageHandlerBase.Show(message);
        }

        public void SubmitAndForget(BaseMessage message)
        {
            MessageHandlerBase.Show(message);
        }

        public IContext CreateLazyContext(BaseMessage message)
        {
            return new LazyContext(message);
        }

        public void Dispose()
        {
        }

        private sealed class LazyContext : IContext, IDisposable
        {
            private BaseMessage m_Message;

            public LazyContext(BaseMessage message)
            {
                this.m_Message = message;
            }

            public object Show()
            {
                return MessageHandlerBase.Show(this.m_Message);
            }

            public void Dispose()
            {
                this.m_Message = null;
            }
        }
    }
}
