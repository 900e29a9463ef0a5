/*
 * Names the CustomGroupTypeEnum table, which pairs a Type value with a Name.
 */
using System;

namespace SLM.DAO.Tables
{
    public class CustomGroupTypeEnumTable
    {
        public CustomGroupTypeEnumTable() { }

        /// <summary>
        /// CustomGroupTypeEnum can be used for other customized groups besides compliance 
        /// </summary>
        public static readonly string TableName = "CustomGroupTypeEnum";
        public static readonly string Type = "Type";
        public static readonly string Name = "Name";       
    }
}
