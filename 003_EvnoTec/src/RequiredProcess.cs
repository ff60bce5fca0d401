/*
 * Names a process that the configuration requires, with an optional context and message; IsValid
 * accepts it whenever the name is non-empty.
 */
using System;

namespace EvnoTec
{
    class RequiredProcess
    {
        private string m_Name;
        private string m_Context;
        private string m_Message;

        public RequiredProcess()
        {
            m_Name = null;
            m_Context = null;
            m_Message = null;
        }

        /// <summary>
        /// The constructors store their arguments as given, while the Name and Message setters trim
        /// them and the Context setter turns '+' into ','.
        /// </summary>
        public RequiredProcess(string Name)
        {
            m_Name = Name;
            m_Context = null;
            m_Message = null;
        }

        public RequiredProcess(string Name, string Context)
        {
            m_Name = Name;
            m_Context = Context;
            m_Message = null;
        }

        public RequiredProcess(string Name, string Context, string Message)
        {
            m_Name = Name;
            m_Context = Context;
            m_Message = Message;
        }

        public bool IsValid()
        {
            if (String.IsNullOrEmpty(m_Name))
                return false;

            return true;
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value.Trim(); }
        }

        public string Context
        {
            get { return m_Context; }
            // For example "A+B" becomes "A,B".
            set { m_Context = value.Replace('+', ','); }
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value.Trim(); }
        }
    }
}
