/*
 * Holds a plain value plus optional context-specific values kept in a ContextValues. Lookups
 * prefer the context values and fall back to the plain value.
 */
using System;
using System.Collections.Generic;

namespace EvnoTec
{
    class Variable
    {
        private string m_Value;
        private ContextValues m_ContextValues = new ContextValues();

        public Variable()
        {
        }

        public Variable(string Value)
        {
            m_Value = Value;
        }

        public Variable(string Context, string Value)
        {
            m_ContextValues.Set(Context, Value);
        }

        /// <summary>
        /// Pairs are applied in order, so a repeated context overwrites the earlier value.
        /// </summary>
        public Variable(KeyValuePair<string, string>[] ContextValues)
        {
            for (int i = 0; i < ContextValues.Length; i++)
                m_ContextValues.Set(ContextValues[i].Key, ContextValues[i].Value);
        }

        public bool IsValid()
        {
            if (String.IsNullOrEmpty(m_Value) && m_ContextValues.IsEmpty())
                return false;

            return true;
        }

        public string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        /// <summary>
        /// Get returns null only when no context values are stored, since the best-match search
        /// otherwise returns at least one entry. So a variable holding "x" for context "A" and
        /// plain value "p" returns ["x"] for context "B", and "p" is returned only when no context
        /// values exist.
        /// </summary>
        public List<string> GetContextValue(string Context)
        {
            List<string> s = m_ContextValues.Get(Context);
            if (s == null || s.Count == 0)
            {
                s = new List<string>();
                s.Add(m_Value);
            }

            return s;
        }

        public void SetContextValue(string Context, string Value)
        {
            m_ContextValues.Set(Context, Value);
        }

        public void SetContextValue(ContextValue cv)
        {
            m_ContextValues.Set(cv);
        }
    }
}
