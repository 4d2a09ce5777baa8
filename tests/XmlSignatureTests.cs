/*
 * Runs the XMLSignature program in-process on files in the data folder and checks its console
 * messages and the signature it writes. Run moves into that folder, deletes any earlier out.xml,
 * and captures console output while invoking the assembly's entry point. It restores the console
 * even if the entry point throws. The signing test verifies the enveloped signature in three ways:
 * through SignedXml, by recomputing the SHA-256 digest of the canonical dodas element, and by
 * checking the RSA value over the canonical SignedInfo.
 */
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace Tests
{
    public class XmlSignatureTests
    {
        const string Password = "secreto";

        static string Run(params string[] args)
        {
            // The file names in every test are relative, so they resolve against this folder; the
            // change applies to the whole process.
            Directory.SetCurrentDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            // Deleting first means a later File.Exists reflects only this run; File.Delete does
            // nothing when the file is missing.
            File.Delete("out.xml");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // The arguments are wrapped as one array element so they reach Main's string[]
                // parameter; any exception from Main arrives wrapped in a
                // TargetInvocationException.
                Assembly.Load("XMLSignature").EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        static byte[] Canonical(XmlElement element)
        {
            // Loading the element into its own document makes canonicalization cover that element
            // alone. PreserveWhitespace keeps whitespace nodes, which are part of the canonical
            // bytes.
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(element.OuterXml);
            XmlDsigC14NWithCommentsTransform c14n = new XmlDsigC14NWithCommentsTransform();
            c14n.LoadInput(doc);
            return ((MemoryStream)c14n.GetOutput(typeof(Stream))).ToArray();
        }

        [Fact]
        public void SignsTheFirstDodas()
        {
            Assert.Contains("Documento XML firmado con éxito!", Run("-sign", "in.xml", "out.xml", "test.key", Password));

            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load("out.xml");
            XmlElement dodas = (XmlElement)doc.GetElementsByTagName("dodas")[0];
            XmlElement signature = (XmlElement)dodas.LastChild;
            Assert.Equal(SignedXml.XmlDsigNamespaceUrl, signature.NamespaceURI);
            Assert.Equal("Signature", signature.LocalName);

            // The key file is an encrypted private key opened with the test password, then turned
            // into an RSA object for verification.
            RSA key = DotNetUtilities.ToRSA((RsaPrivateCrtKeyParameters)PrivateKeyFactory.DecryptKey(Password.ToCharArray(), File.ReadAllBytes("test.key")));
            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml(signature);
            // Listing the XPath transform lets CheckSignature accept a reference that uses it;
            // otherwise the check fails on that transform.
            signedXml.SafeCanonicalizationMethods.Add(SignedXml.XmlDsigXPathTransformUrl);
            Assert.True(signedXml.CheckSignature(key));

            // Removing the signature returns dodas to its state when digested, as an enveloped
            // signature leaves itself out.
            dodas.RemoveChild(signature);
            byte[] digest = SHA256.Create().ComputeHash(Canonical(dodas));
            Assert.Equal(Convert.ToBase64String(digest), signature["SignedInfo"]["Reference"]["DigestValue"].InnerText);

            byte[] value = Convert.FromBase64String(signature["SignatureValue"].InnerText);
            // The signature value must verify as PKCS#1 v1.5 over the SHA-256 of the canonical
            // SignedInfo.
            Assert.True(key.VerifyData(Canonical(signature["SignedInfo"]), value, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        [Theory]
        [InlineData("Uso: XMLSignature.exe", "-sign", "in.xml", "out.xml", "test.key")]
        [InlineData("Uso: XMLSignature.exe", "-firmar", "in.xml", "out.xml", "test.key", Password)]
        [InlineData("El archivo XML no existe", "-sign", "falta.xml", "out.xml", "test.key", Password)]
        [InlineData("El archivo .key no existe", "-sign", "in.xml", "out.xml", "falta.key", Password)]
        [InlineData("La constraseña del archivo key es inválida", "-sign", "in.xml", "out.xml", "test.key", "otra")]
        [InlineData("La estructura del archivo XML es inválida", "-sign", "nododas.xml", "out.xml", "test.key", Password)]
        public void RefusesWithItsMessage(string message, params string[] args)
        {
            Assert.Contains(message, Run(args));
            // No refused run may leave an output file behind.
            Assert.False(File.Exists("out.xml"));
        }
    }
}
