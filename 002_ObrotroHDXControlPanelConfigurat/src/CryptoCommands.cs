using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Win32;
using Obrotro.HDX.ControlPanel.Configuration.Properties;

namespace Obrotro.HDX.ControlPanel.Configuration
{
    /// <summary>
    /// Smart card crypto diagnostics through a cryptographic service provider; the key used is
    /// the default container of the card in the reader. Each command returns the text to show,
    /// an error as SMARTCARD_ERROR and its message.
    /// </summary>
    public static class CryptoCommands
    {
        const string ProvidersKey = @"SOFTWARE\Microsoft\Cryptography\Defaults\Provider";
        const int PROV_RSA_FULL = 1;
        const int PROV_RSA_AES = 24;

        /// <summary>
        /// Every provider the system records, with its type.
        /// </summary>
        public static string ListProviders()
        {
            try
            {
                StringBuilder text = new StringBuilder();
                RegistryKey providers = Registry.LocalMachine.OpenSubKey(ProvidersKey, false);

                foreach (string name in providers.GetSubKeyNames())
                    text.AppendLine(String.Format("{0} (type {1})", name, providers.OpenSubKey(name).GetValue("Type")));

                return text.ToString();
            }
            catch (Exception ex)
            {
                return ErrorText(ex);
            }
        }

        /// <summary>
        /// Adds the RSA providers' names; returns "" on success, else the error text.
        /// </summary>
        public static string RetrieveRsaProviderNames(LinkedList<string> providerNames)
        {
            try
            {
                RegistryKey providers = Registry.LocalMachine.OpenSubKey(ProvidersKey, false);

                foreach (string name in providers.GetSubKeyNames())
                {
                    int type = (int)providers.OpenSubKey(name).GetValue("Type");

                    if (type == PROV_RSA_FULL || type == PROV_RSA_AES)
                        providerNames.AddLast(name);
                }

                return "";
            }
            catch (Exception ex)
            {
                return ErrorText(ex);
            }
        }

        public static string ListAlgos(string provider, string reader)
        {
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(CardKey(provider, reader)))
                {
                    StringBuilder text = new StringBuilder();
                    text.AppendLine("Key exchange: " + rsa.KeyExchangeAlgorithm);
                    text.AppendLine("Signature: " + rsa.SignatureAlgorithm);
                    text.AppendLine("Key size: " + rsa.KeySize);

                    foreach (KeySizes sizes in rsa.LegalKeySizes)
                        text.AppendLine(String.Format("Legal key sizes: {0} - {1}, step {2}", sizes.MinSize, sizes.MaxSize, sizes.SkipSize));

                    return text.ToString();
                }
            }
            catch (Exception ex)
            {
                return ErrorText(ex);
            }
        }

        /// <summary>
        /// The exchange key's public part and the certificates of the user's store that hold it.
        /// </summary>
        public static string PrExchKeyCert(string provider, string reader)
        {
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(CardKey(provider, reader)))
                {
                    StringBuilder text = new StringBuilder();
                    string publicKey = rsa.ToXmlString(false);
                    text.AppendLine(publicKey);

                    X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                    store.Open(OpenFlags.ReadOnly);

                    foreach (X509Certificate2 certificate in store.Certificates)
                    {
                        if (certificate.PublicKey.Key.ToXmlString(false) == publicKey)
                            text.AppendLine(certificate.ToString(true));
                    }

                    store.Close();
                    return text.ToString();
                }
            }
            catch (Exception ex)
            {
                return ErrorText(ex);
            }
        }

        /// <summary>
        /// Encrypts a text with the card's public key and decrypts it with its private key.
        /// </summary>
        public static string DoEncryptionDecryption(string provider, string reader)
        {
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(CardKey(provider, reader)))
                {
                    string plain = "Smart card test " + DateTime.Now;
                    byte[] encrypted = rsa.Encrypt(Encoding.UTF8.GetBytes(plain), false);
                    string decrypted = Encoding.UTF8.GetString(rsa.Decrypt(encrypted, false));

                    return String.Format("Plain text: {0}\r\nEncrypted: {1} bytes\r\nDecrypted: {2}\r\n{3}",
                        plain, encrypted.Length, decrypted, decrypted == plain ? "OK" : "MISMATCH");
                }
            }
            catch (Exception ex)
            {
                return ErrorText(ex);
            }
        }

        /// <summary>
        /// The existing exchange key of the default container on the card in the reader; opening
        /// fails when the reader or its key isn't there.
        /// </summary>
        static CspParameters CardKey(string provider, string reader)
        {
            int type = (int)Registry.LocalMachine.OpenSubKey(ProvidersKey + "\\" + provider, false).GetValue("Type");
            CspParameters csp = new CspParameters(type, provider, @"\\.\" + reader + @"\");
            csp.KeyNumber = (int)KeyNumber.Exchange;
            csp.Flags = CspProviderFlags.UseExistingKey;
            return csp;
        }

        static string ErrorText(Exception ex)
        {
            return Resources.SMARTCARD_ERROR + ": " + ex.Message;
        }
    }
}
