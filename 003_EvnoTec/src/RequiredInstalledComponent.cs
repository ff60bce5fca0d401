/*
 * Records an installed component that the configuration requires, with an optional version range
 * and context, and the result of looking it up in Found and FoundVersion. IsValid accepts any
 * entry with a non-empty name, whether or not versions are given.
 */
using System;

namespace EvnoTec
{
    class RequiredInstalledComponent
    {
        private string m_Name;
        /// <summary>
        /// Both bounds are plain strings; this class does not parse or compare them.
        /// </summary>
        private string m_MinimumProductVersion;
        private string m_MaximumProductVersion;
        private string m_Message;
        private bool m_Found;
        /// <summary>
        /// Null, with Found false, until assigned through the properties.
        /// </summary>
        private string m_FoundVersion;
        private string m_Context;

        public RequiredInstalledComponent()
        {
            m_Name = null;
            m_Message = null;
            m_Context = null;
            m_MinimumProductVersion = null;
            m_MaximumProductVersion = null;
        }

        /// <summary>
        /// Context is stored as passed, without the '+' to ',' conversion that the Context setter
        /// applies, and the maximum version is left null.
        /// </summary>
        public RequiredInstalledComponent(string Name, string Message, string Context, string MinimumProductVersion)
        {
            m_Name = Name;
            m_Message = Message;
            m_Context = Context;
            m_MinimumProductVersion = MinimumProductVersion;
            m_MaximumProductVersion = null;
        }

        public RequiredInstalledComponent(string Name, string Message, string Context, string MinimumProductVersion, string MaximumProductVersion)
        {
            m_Name = Name;
            m_Message = Message;
            m_Context = Context;
            m_MinimumProductVersion = MinimumProductVersion;
            m_MaximumProductVersion = MaximumProductVersion;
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
            set { m_Name = value; }
        }

        public string MinimumProductVersion
        {
            get { return m_MinimumProductVersion; }
            set { m_MinimumProductVersion = value; }
        }

        public string MaximumProductVersion
        {
            get { return m_MaximumProductVersion; }
            set { m_MaximumProductVersion = value; }
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        public bool Found
        {
            get { return m_Found; }
            set { m_Found = value; }
        }

        public string FoundVersion
        {
            get { return m_FoundVersion; }
            set { m_FoundVersion = value; }
        }

        public string Context
        {
            get { return m_Context; }
            // Converts '+' separators to commas, so "A+B" is stored as "A,B".
            set { m_Context = value.Replace('+', ','); }
        }
    }
}
