/*
 * Holds a message text with an optional type, both null until given. IsValid accepts the message
 * only when its text is neither null nor empty; the type is not checked, so a message with no type
 * still counts as valid.
 */
using System;

namespace EvnoTec
{
    class Message
    {
        private string m_Type;
        private string m_Text;

        public Message()
        {
            m_Type = null;
            m_Text = null;
        }

        public Message(string Text)
        {
            m_Type = null;
            m_Text = Text;
        }

        public Message(string Text, string Type)
        {
            m_Type = Type;
            m_Text = Text;
        }

        public bool IsValid()
        {
            if (String.IsNullOrEmpty(m_Text))
                return false;

            return true;
        }

        public string Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }
}
