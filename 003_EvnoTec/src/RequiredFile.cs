/*
 * Holds one required-file entry: a file name, a context string, optional minimum and maximum
 * product versions, a message and a found flag. Each way of setting the context turns every '+'
 * into ','. IsValid checks only the file name.
 */
using System;
using System.Windows.Forms;
using System.Management;
using System.IO;

namespace EvnoTec {
    class RequiredFile {
        private string m_File;
        private string m_MinimumProductVersion;
        private string m_MaximumProductVersion;
        private string m_Message;
        private bool m_Found;
        private string m_Context;

        /// <summary>
        /// Leaves every string null, so IsValid returns false until File is set; m_Found starts
        /// false, as a bool field does.
        /// </summary>
        public RequiredFile() {
            m_File = null;
            m_Context = null;
            m_MinimumProductVersion = null;
            m_MaximumProductVersion = null;
            m_Message = null;
        }

        public RequiredFile(string File, string Context, string MinimumProductVersion) {
            m_File = File;
            // Context must not be null, since Replace is called on it; for example "a+b" is stored
            // as "a,b".
            m_Context = Context.Replace('+', ',');
            m_MinimumProductVersion = MinimumProductVersion;
            // A null maximum means this constructor sets no upper version.
            m_MaximumProductVersion = null;
            m_Message = null;
        }

        public RequiredFile(string File, string Context, string MinimumProductVersion, string MaximumProductVersion) {
            m_File = File;
            m_Context = Context.Replace('+', ',');
            m_MinimumProductVersion = MinimumProductVersion;
            m_MaximumProductVersion = MaximumProductVersion;
            m_Message = null;
        }

        public RequiredFile(string File, string Context, string MinimumProductVersion, string MaximumProductVersion, string Message) {
            m_File = File;
            m_Context = Context.Replace('+', ',');
            m_MinimumProductVersion = MinimumProductVersion;
            m_MaximumProductVersion = MaximumProductVersion;
            m_Message = Message;
        }

        /// <summary>
        /// Returns true only when m_File is neither null nor empty; the version, context and
        /// message fields are not checked.
        /// </summary>
        public bool IsValid() {
            if (String.IsNullOrEmpty(m_File)) {
                return false;
            }
            return true;
        }

        public string File {
            get { return m_File; }
            set { m_File = value; }
        }

        public string MinimumProductVersion {
            get { return m_MinimumProductVersion; }
            set { m_MinimumProductVersion = value; }
        }

        public string MaximumProductVersion {
            get { return m_MaximumProductVersion; }
            set { m_MaximumProductVersion = value; }
        }

        public string Message {
            get { return m_Message; }
            set { m_Message = value; }
        }

        /// <summary>
        /// No constructor sets Found, so it stays false until a caller assigns it.
        /// </summary>
        public bool Found {
            get { return m_Found; }
            set { m_Found = value; }
        }

        public string Context {
            get { return m_Context; }
            // Applies the same '+' to ',' replacement as the constructors, so a stored context
            // never contains '+'; a null value throws here.
            set { m_Context = value.Replace('+', ','); }
        }
    }
}
