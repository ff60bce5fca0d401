using System;
using System.Collections.Generic;
using System.Linq;

namespace EvnoTec
{
    /// <summary>
    /// A value tied to one or more context names. Names are stored split on ',' and trimmed, so "A,
    /// B" holds A and B.
    /// </summary>
    class ContextValue
    {
        private string m_Value;
        char[] delimiters = new char[] {','};
        private List<string> m_Contexts = new List<string>();

        public ContextValue()
        {
            m_Value = null;
        }

        public ContextValue(string Value)
        {
            m_Value = Value;
        }

        public ContextValue(string context, string Value)
        {
            this.Context = context;
            m_Value = Value;
        }

        /// <summary>
        /// The list is kept, not copied, so later changes through either reference affect both.
        /// </summary>
        public ContextValue(List<string> Contexts, string Value)
        {
            m_Value = Value;
            m_Contexts = Contexts;
        }

        public string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        /// <summary>
        /// Reads back as the names joined by ',' without spaces, so setting "A + B" reads back
        /// "A,B". Each set appends to the stored names rather than replacing them.
        /// </summary>
        public string Context
        {
            get
            {
                string Contexts = "";
                foreach (string s in m_Contexts)
                {
                    if (!String.IsNullOrEmpty(Contexts))
                        Contexts += ",";
                    Contexts += s;
                }
                return Contexts;
            }
            set
            {
                string context = value.Replace('+', ',');

                if (context != null)
                {
                    string[] Contexts = null;
                    Contexts = context.Split(delimiters);
                    foreach (string s in Contexts)
                        m_Contexts.Add(s.Trim());
                }
            }
        }

        /// <summary>
        /// Needs both a value and at least one context name.
        /// </summary>
        public bool IsValid()
        {
            if (String.IsNullOrEmpty(m_Value))
                return false;

            if (m_Contexts.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// The score is the number of equal (stored, given) pairs after trimming, and 0 when either
        /// side is empty. For example, stored A,B and given B,C score 1. A name repeated in the
        /// request counts each time.
        /// </summary>
        public int HasContext(string[] ParsedContext)
        {
            if (m_Contexts.Count == 0)
                return 0;

            if (ParsedContext == null || ParsedContext.Length == 0)
                return 0;

            int ContextMatchCount = 0;
            foreach (string c in m_Contexts)
                foreach (string pc in ParsedContext)
                    if (c.Trim() == pc.Trim())
                        ContextMatchCount++;

            return (ContextMatchCount);
        }

        /// <summary>
        /// Every given name must be stored and the counts must agree. Stored A,B matches A,B or B,A
        /// but not A alone. Unlike HasContext, this comparison does not trim.
        /// </summary>
        public bool Matches(string[] Context)
        {
            int MatchCount;

            // If the Context provided is null, and this ContextValue is also
            // NULL, consider it a match.

            if ((Context == null) && (m_Contexts.Count == 0))
                return true;

            // A null Context does not match a value that has context names.
            if (Context == null)
                return false;

            MatchCount = 0;

            // Loop through all the elements in the context and find out whether they exist in this
            // context values list. Increment MatchCount for each match. If the number of matches
            // doesn't equal the number of contexts in our contexts list and Context passed in, then
            // this is not a match.
            for (int j = 0; j < Context.Length; j++)
            {
                string s;

                s = m_Contexts.Find(delegate(string c) { return (c == Context[j]); });

                if (!String.IsNullOrEmpty(s))
                    MatchCount++;
            }

            // Does the number of matches equal the number of contexts in our contexts list and
            // the number of contexts passed in.
            return ((MatchCount == Context.Length) && (MatchCount == m_Contexts.Count));
        }
    }
}
