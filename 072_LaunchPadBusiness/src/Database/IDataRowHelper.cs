/*
 * Declares typed reads of named columns from one row. The string, int and uint getters take an
 * optional fallback, the enum getter requires one, and the others take none.
 */
using System;

namespace LaunchPad.Business.Database
{
    public interface IDataRowHelper
    {
        string GetString(string columnName, string defaultValueIfNull = null);
        int GetInt(string columnName, int defaultValue = 0);
        uint GetUInt(string columnName, uint defaultValue = 0);
        DateTime GetDateTime(string columnName);
        TEnum GetEnum<T, TEnum>(string columnName, TEnum defaultValue);
        bool GetBool(string columnName);
        byte[] GetByte(string columnName);
        string GetImage(string columnName);
    }
}
