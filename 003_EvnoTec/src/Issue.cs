/*
 * Holds a position paired with an optional message, both set through the constructors and
 * changeable later through the properties.
 */
namespace EvnoTec
{
    class Issue
    {
        private int m_Position;
        private string m_Message;

        public Issue(int Position)
        {
            m_Position = Position;
        }

        public Issue(int Position, string Message)
        {
            m_Position = Position;
            m_Message = Message;
        }

        public int Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }
    }
}
