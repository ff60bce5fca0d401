/*
 * Describes one registry check: whether it targets a key or a value, the value name, an operation
 * with up to two arguments, a context list, a message and a required flag, plus a Found flag for
 * the outcome. The two static parsers turn trimmed text names into the enums and throw
 * SystemException on any other name. IsValid decides completeness according to the operation.
 * Every constructor starts with Found false, Required true and Argument2 unset.
 */
using System;

namespace EvnoTec
{
    class RegistryValue
    {
        public enum PartType
        {
            Key = 0,
            Value,
        }

        /// <summary>
        /// NoOp is zero, so a default-initialised value means no operation.
        /// </summary>
        public enum OperationType
        {
            NoOp = 0,
            CompareVersion,
            SetVariable,
            SetDirVariable,
            SetFlagVariable,
            CompareValue,
            SetContextVariable,
            TestAndSetContextVariable,
        }

        /// <summary>
        /// Starts false in every constructor; nothing in this class sets it to true.
        /// </summary>
        private bool m_Found;
        private string m_ValueName;
        private PartType m_Part;
        private OperationType m_Operation;
        /// <summary>
        /// Argument2 is set only through its property; no constructor takes it.
        /// </summary>
        private string m_Argument1;
        private string m_Argument2;
        private string m_Context;
        private string m_Message;
        /// <summary>
        /// True by default in every constructor; only the property can clear it.
        /// </summary>
        private bool m_Required;

        public RegistryValue()
        {
            m_Found = false;
            m_Part = PartType.Key;
            m_ValueName = null;
            m_Message = null;
            m_Operation = OperationType.NoOp;
            m_Argument1 = null;
            m_Context = null;
            m_Required = true;
        }

        public RegistryValue(PartType Part, string ValueName, string Message)
        {
            m_Found = false;
            m_Part = Part;
            m_ValueName = ValueName;
            m_Message = Message;
            m_Operation = OperationType.NoOp;
            m_Argument1 = null;
            m_Context = null;
            m_Required = true;
        }

        public RegistryValue(PartType Part, string ValueName, string Message, OperationType Operation)
        {
            m_Found = false;
            m_Part = Part;
            m_ValueName = ValueName;
            m_Message = Message;
            m_Operation = Operation;
            m_Argument1 = null;
            m_Context = null;
            m_Required = true;
        }

        public RegistryValue(PartType Part, string ValueName, string Message, OperationType Operation, string Argument)
        {
            m_Found = false;
            m_Part = Part;
            m_ValueName = ValueName;
            m_Message = Message;
            m_Operation = Operation;
            m_Argument1 = Argument;
            m_Context = null;
            m_Required = true;
        }

        public RegistryValue(PartType Part, string ValueName, string Message, OperationType Operation, string Argument, string Context)
        {
            m_Found = false;
            m_Part = Part;
            m_ValueName = ValueName;
            m_Message = Message;
            m_Operation = Operation;
            m_Argument1 = Argument;
            // Commas and plus signs are both accepted as separators in the context list, and the
            // list is stored with commas, as the Context setter also does.
            m_Context = Context.Replace('+', ','); ;
            m_Required = true;
        }

        /// <summary>
        /// TestAndSetContextVariable is complete only when both arguments are non-empty, and its
        /// value name is ignored. Every other operation needs only a non-empty value name, so, for
        /// example, a CompareVersion entry with no argument still passes.
        /// </summary>
        public bool IsValid()
        {
            switch (m_Operation)
            {
                case OperationType.TestAndSetContextVariable:
                    {
                        if (!String.IsNullOrEmpty(m_Argument1) && !String.IsNullOrEmpty(m_Argument2))
                            return true;
                        break;
                    }
                default:
                    {
                        if (!String.IsNullOrEmpty(m_ValueName))
                            return true;
                        break;
                    }
            }

            return false;
        }

        /// <summary>
        /// Matching is exact and case-sensitive after trimming, so " Key " parses but "key" throws.
        /// </summary>
        public static PartType ParsePartType(string parttype)
        {
            switch (parttype.Trim())
            {
                case "Key":
                    return PartType.Key;
                case "Value":
                    return PartType.Value;
            }

            throw (new System.SystemException());
        }

        public static OperationType ParseOperationType(string operationtype)
        {
            switch (operationtype.Trim())
            {
                // A blank or whitespace-only name trims to the empty string and means NoOp, so an
                // omitted operation is allowed while a misspelt one throws.
                case "":
                case "NoOp":
                    return OperationType.NoOp;
                case "CompareVersion":
                    return OperationType.CompareVersion;
                case "SetVariable":
                    return OperationType.SetVariable;
                case "SetDirVariable":
                    return OperationType.SetDirVariable;
                case "SetFlagVariable":
                    return OperationType.SetFlagVariable;
                case "CompareValue":
                    return OperationType.CompareValue;
                case "SetContextVariable":
                    return OperationType.SetContextVariable;
                case "TestAndSetContextVariable":
                    return OperationType.TestAndSetContextVariable;
            }

            throw (new System.SystemException());
        }

        public bool Found
        {
            get { return m_Found; }
            set { m_Found = value; }
        }

        public string ValueName
        {
            get { return m_ValueName; }
            set { m_ValueName = value; }
        }

        internal PartType Part
        {
            get { return m_Part; }
            set { m_Part = value; }
        }

        public OperationType Operation
        {
            get { return m_Operation; }
            set { m_Operation = value; }
        }

        public string Argument1
        {
            get { return m_Argument1; }
            set { m_Argument1 = value; }
        }

        public string Argument2
        {
            get { return m_Argument2; }
            set { m_Argument2 = value; }
        }

        public string Context
        {
            get { return m_Context; }
            // Same '+' to ',' conversion as the full constructor.
            set { m_Context = value.Replace('+', ','); }
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        public bool Required
        {
            get { return m_Required; }
            set { m_Required = value; }
        }
    }
}
