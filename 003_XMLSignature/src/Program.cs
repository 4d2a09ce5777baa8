/*
 * Signs an XML file from the command line. It copies the first dodas element into a standalone
 * document, signs that copy with an RSA key decrypted from a password-protected key file, and
 * appends the Signature element inside the first dodas of the original document before writing the
 * output path. Main checks the arguments and reports each failure on the console.
 * CreateXPathTransform only builds the XPath transform that Main attaches to the reference.
 */
using System;
using System.Xml;
using System.IO;
using System.Security.Cryptography.Xml;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.IO.Pem;
using Org.BouncyCastle.Crypto;

namespace XMLSignature
{
    class Program
    {
        static void Main(string[] args)
        {
            bool showHelp = false;

            // Any count other than exactly five leaves showHelp set, so the usage text is printed
            // after the whole if/else.
            if (args.Length != 5)
             {
                showHelp = true;
             }
             else
             {
                string option = args[0];
                string inputXmlDoc = args[1];
                string outputXmlDoc = args[2];
                string certKey = args[3];
                string password = args[4];

                // The comparison is case-sensitive, so anything other than "-sign" prints usage
                // here rather than through showHelp.
                if (!option.Equals("-sign"))
                {
                    Console.ForegroundColor = ConsoleColor.DarkRed;
                    Console.WriteLine("Favor de ingresar los parametros correctos.");
                    Console.WriteLine("Uso: XMLSignature.exe -sign xmlSinFirmar.xml xmlFirmado.xml archivo.key contrasenakey");
                }
                else if (!File.Exists(inputXmlDoc))
                 {
                    Console.ForegroundColor = ConsoleColor.DarkRed;
                    Console.WriteLine("El archivo XML no existe, favor de verificar.");
                }
                else if (!File.Exists(certKey))
                 {
                    Console.ForegroundColor = ConsoleColor.DarkRed;
                    Console.WriteLine("El archivo .key no existe, favor de verificar.");
                }
                else
                {
                    XmlDocument inputXmlDocument = new XmlDocument();
                    // With no resolver, Load and LoadXml fetch no external DTDs or entities that
                    // the file references.
                    inputXmlDocument.XmlResolver = null;

                    try
                    {
                        inputXmlDocument.Load(inputXmlDoc);

                        // Get Host Reference Elem
                        XmlNodeList referenceElems = inputXmlDocument.DocumentElement.GetElementsByTagName("dodas");
                        // If the file has no dodas element, Item(0) is null and this throws, which
                        // the general catch reports as an invalid XML structure.
                        string doda = referenceElems.Item(0).OuterXml;
                        Console.WriteLine(doda);

                        XmlDocument innerDoc = new XmlDocument();
                        innerDoc.XmlResolver = null;
                        // Reparsing the outer XML makes the first dodas the root of its own
                        // document, and the digest is computed over that document.
                        innerDoc.LoadXml(doda);

                        Console.WriteLine(innerDoc.InnerText);

                        Console.WriteLine("---------------------------------------------------------------------------------------------");

                        // Create a signed xml object
                        SignedXml signedXml = new SignedXml(innerDoc);

                        // Load the .key
                        byte[] KeyBuffer = File.ReadAllBytes(certKey);

                        // Decrypt the key
                        RsaPrivateCrtKeyParameters key = (RsaPrivateCrtKeyParameters)PrivateKeyFactory.DecryptKey(password.ToCharArray(), KeyBuffer);

                        // Get the RSA key
                        System.Security.Cryptography.RSA rsaKey = Org.BouncyCastle.Security.DotNetUtilities.ToRSA(key);

                        signedXml.KeyInfo = new KeyInfo();
                        // Embeds the public modulus and exponent in the Signature element's
                        // KeyInfo.
                        signedXml.KeyInfo.AddClause(new RSAKeyValue(rsaKey));

                        signedXml.SigningKey = rsaKey;

                        //Setea el metodo de canonicalizacion
                        signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments";

                        // An empty URI refers to the whole of innerDoc, which the transforms below
                        // then narrow.
                        Reference reference = new Reference("");

                        // Adding transforms: keeps the first "dodas" and all it holds, both in innerDoc
                        // and in the output file where that element is nested under the root.
                        XmlDsigXPathTransform xpathTransform = CreateXPathTransform("ancestor-or-self::dodas[not(preceding::dodas)]");
                        reference.AddTransform(xpathTransform);
                        // Running after the XPath step, this drops any Signature element from the
                        // signed content, so appending the signature inside dodas later leaves the
                        // digest unchanged; true keeps comments, matching the canonicalization set
                        // above.
                        reference.AddTransform(new XmlDsigEnvelopedSignatureTransform(true));

                        // Setting Hash Algo
                        reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";

                        signedXml.AddReference(reference);

                        signedXml.ComputeSignature();

                        Console.WriteLine(signedXml.GetXml().OuterXml);

                        // GetXml() returns the Signature element, which is imported whole into the
                        // output document.
                        XmlNode signature = inputXmlDocument.ImportNode(signedXml.GetXml(), true);

                        // The signature must go into the same element that was copied into
                        // innerDoc, or the digest would not match.
                        inputXmlDocument.DocumentElement.GetElementsByTagName("dodas").Item(0).AppendChild(signature);

                        string finalDocument = inputXmlDocument.OuterXml;
                        File.WriteAllText(outputXmlDoc, finalDocument);
                        Console.ForegroundColor = ConsoleColor.Green;
                        Console.WriteLine("Documento XML firmado con éxito!");
                    } catch(Org.BouncyCastle.Crypto.InvalidCipherTextException)
                    {
                        Console.ForegroundColor = ConsoleColor.DarkRed;
                        Console.WriteLine("La constraseña del archivo key es inválida, favor de verificar.");

                    } catch(Exception e)
                    {
                        Console.ForegroundColor = ConsoleColor.DarkRed;
                        Console.WriteLine("La estructura del archivo XML es inválida, favor de verificar.\n" + e);
                    }
                }

        }

            if (showHelp)
            {
                Console.ForegroundColor = ConsoleColor.DarkRed;
                Console.WriteLine("Favor de ingresar los parametros correctos.");
                Console.WriteLine("Uso: XMLSignature.exe -sign xmlSinFirmar.xml xmlFirmado.xml archivo.key contrasenakey");
            }

            // Restores the console colour on every path, since each message above changes it.
            Console.ForegroundColor = ConsoleColor.White;


        }


        private static XmlDsigXPathTransform CreateXPathTransform(string XPathString)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement xPathElem = doc.CreateElement("XPath");
            xPathElem.InnerText = XPathString;
            XmlDsigXPathTransform transform = new XmlDsigXPathTransform();
            // SelectNodes(".") yields a list holding only xPathElem, and LoadInnerXml reads the
            // expression from it.
            transform.LoadInnerXml(xPathElem.SelectNodes("."));
            return transform;
        }
    }
}
