/*
 * Serializes code-signer names as an XML document with a DigitalSigners root and one Signer
 * element per name, either into memory or, by way of that memory buffer, into a file. Both methods
 * catch every exception, including one from a null array, and report it only as a false return.
 */
using System;
using System.IO;
using System.Xml;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
	public class DigitalSign
	{
		public DigitalSign()
		{
		}

		public bool WriteToMem( string[] arrSignerNames, MemoryStream strMem )
		{
			bool bRet = false;

			try{
				XmlDocument xmlDoc = new XmlDocument();

				XmlNode xmlNode = xmlDoc.CreateNode( XmlNodeType.XmlDeclaration,"","" );
				xmlDoc.AppendChild( xmlNode );
				XmlElement xmlRootElement = xmlDoc.CreateElement( "DigitalSigners" );
				xmlDoc.AppendChild( xmlRootElement );
				foreach( string strSignerName in arrSignerNames )
				{
					XmlElement xmlSigner = xmlDoc.CreateElement( "Signer" );
					XmlText xmlSignerText = xmlDoc.CreateTextNode( strSignerName );
					xmlSigner.AppendChild( xmlSignerText );
					xmlRootElement.AppendChild( xmlSigner );
				}
				xmlDoc.Save( strMem );
				bRet = true;
			}
			catch( Exception ex )
			{
				string strErrMsg = ex.Message;
			}
			
			return bRet;
		}

		public bool WriteFile( string[] arrSignerNames, string strPath )
		{
			bool bRet = false;
			
			try
			{
				// Creating the writer truncates the file before the XML is built, so a failed
				// serialization leaves the file empty.
				using( StreamWriter strFile = new StreamWriter( strPath ) )
				{
					using( MemoryStream strMem = new MemoryStream() )
					{
						if( WriteToMem(arrSignerNames, strMem) )
						{
							strFile.Flush();
							// WriteTo copies the whole buffer, even though Save left the stream
							// position at its end.
							strMem.WriteTo( strFile.BaseStream );
							bRet = true;
						}
					}
				}
			}
			catch ( Exception ex )
			{
				string strErrMsg = ex.Message;
			}
			return bRet;
		}
	}
}
