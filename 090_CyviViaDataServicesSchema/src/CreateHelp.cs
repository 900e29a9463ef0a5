/*
 * A CreateBase subclass that keeps a help folder and hands the helper and XML file to the base,
 * while its Push and Pop node callbacks do nothing.
 */
using System;
using System.Xml;
using System.Data.OleDb;

namespace CyviVia.DataServices.Schema
{
	internal class CreateHelp : CreateBase 
	{
        private String helpFolder;

		public CreateHelp(OleDbConnection dbConnection, String helpFolder, OleDbHelper oleDbHelper, String xmlFile) : base(oleDbHelper, xmlFile)
		{
            this.helpFolder = helpFolder;
		}

		protected override void Push(XmlNode node)
			
		{
		}

		protected override void Pop(XmlNode node)
		{
		}
	}
}
