/*
 * Stores values keyed by comma-separated context lists and looks them up by how many context names
 * a query shares with each entry. Set adds an entry, or overwrites the value of the entry
 * FindExactIndex finds. Get returns the values of every entry tied for the highest overlap from
 * FindBestMatch.
 */
using System;
using System.Collections.Generic;

namespace EvnoTec
{
    class ContextValues
    {
        char[] delimiters = new char[] {','};
        List<ContextValue> m_Values = new List<ContextValue>();

        public ContextValues()
        {
        }

        public bool IsEmpty()
        {
            if (m_Values.Count == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Because best starts at zero and every count is at least zero, each entry either replaces
        /// the result or joins it, so the list is never empty while entries exist. With entries
        /// "A,B" and "A", the query "A,B" scores 2 and 1 and returns only the first, while a null
        /// or unmatched query returns them all.
        /// </summary>
        public List<ContextValue> FindBestMatch(string Context)
        {
            string[] pContext = null;
            if (Context != null)
                pContext = Context.Split(delimiters);

            List<ContextValue> rv = new List<ContextValue>();

            int best = 0;
            int i;

            foreach (ContextValue cv in m_Values)
            {
                i = cv.HasContext(pContext);
                if (i > best)
                {
                    best = i;
                    rv.Clear();
                    rv.Add(cv);
                }
                else if (i == best)
                {
                    rv.Add(cv);
                }
            }

            return (rv);
        }

        public int FindExactIndex(string Context)
        {
            string[] pContext = null;
            if (Context != null)
                pContext = Context.Split(delimiters);

            for (int i = 0; i < m_Values.Count; i++)
            {
                // An entry matches when its count equals the number of query names, so the entry
                // "A,B" is returned for the query "A"; the first such entry wins.
                if (m_Values[i].HasContext(pContext) == pContext.Length)
                    return (i);
            }

            return (-1);
        }

        public void Set(string Context, string Value)
        {
            Context = Context.Replace('+', ',');

            int i = this.FindExactIndex(Context);
            if (i == -1)
            {
                ContextValue cv = new ContextValue(Context, Value);
                m_Values.Add(cv);
            }
            else
            {
                m_Values[i].Value = Value;
            }
        }

        public void Set(ContextValue cv)
        {
            int i = this.FindExactIndex(cv.Context);
            if (i == -1)
            {
                m_Values.Add(cv);
            }
            else
            {
                m_Values[i].Value = cv.Value;
            }
        }

        public List<string> Get(string Context)
        {
            List<ContextValue> found = this.FindBestMatch(Context);

            if (found != null && found.Count > 0)
            {
                List<string> rv = new List<string>();

                foreach (ContextValue cv in found)
                {
                    rv.Add(cv.Value);
                }

                return (rv);
            }

            return (null);
        }
    }
}
