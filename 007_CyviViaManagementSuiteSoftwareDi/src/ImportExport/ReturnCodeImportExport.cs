/*
 * Writes a return-code template to an XML file, reads one back, and turns the imported data into a
 * ReturnCodeTemplateItem. Export and Import both use FileName, which must be set first, and share
 * the RCTSerializer instance: callers fill it before Export, and Import replaces it.
 * MapImportedTemplate converts each imported code into a mapping, dropping exact duplicates and
 * codes that overlap one already accepted. When two codes in the file conflict, the first one
 * wins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.ImportExport
{
    public class ReturnCodeImportExport
    {
        private ReturnCodeTemplateSerializer _rctSerializer;

        public string FileName { get; set; }

        /// <summary>
        /// The template is created empty on first read, so Export without a prior Import or
        /// assignment writes a template with empty fields and no codes.
        /// </summary>
        public ReturnCodeTemplateSerializer RCTSerializer
        {
            get
            {
                if (_rctSerializer == null)
                {
                    _rctSerializer = ReturnCodeTemplateSerializer.GetInstance();
                }
                return _rctSerializer;
            }
            set
            {
                _rctSerializer = value;
            }
        }

        public static ReturnCodeImportExport GetInstance()
        {
            return new ReturnCodeImportExport();
        }

        private ReturnCodeImportExport()
        {
        }

        public void Export()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ReturnCodeTemplateSerializer));
            // StreamWriter creates the file, or overwrites it if it exists.
            TextWriter writer = new StreamWriter(FileName);
            serializer.Serialize(writer, RCTSerializer);
            writer.Close();
        }

        public void Import()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ReturnCodeTemplateSerializer));
            TextReader reader = new StreamReader(FileName);
            // DTDs are prohibited and no resolver is set, so a file containing a DTD makes the
            // reader throw instead of processing it, and no external resources are fetched.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            settings.CloseInput = true;
            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
            {
                RCTSerializer = (ReturnCodeTemplateSerializer)serializer.Deserialize(xmlReader);
            }
            reader.Close();
        }

        /// <summary>
        /// For each code, a non-empty single value wins; otherwise the range is normalized through
        /// IntegrateRangeReturnCode. Each mapping copies the template's ID as GetInstance left it,
        /// before the template ID is set to -1 below. The code's type must be numeric, because
        /// Convert.ToInt16 throws on an empty or non-numeric string.
        /// </summary>
        public ReturnCodeTemplateItem MapImportedTemplate()
        {
            ReturnCodeTemplateItem template = ReturnCodeTemplateItem.GetInstance(RCTSerializer.Name);
            List<ReturnCodeMappingItem> mappings = template.ReturnCodeMappings;
            foreach (ReturnCodeSerializer code in RCTSerializer.ReturnCodes)
            {
                ReturnCodeMappingItem mapping = ReturnCodeMappingItem.GetInstance();
                mapping.TemplateID = template.ID;
                mapping.ID = -1;
                mapping.ReturnCode = !string.IsNullOrEmpty(code._single) ? code._single : IntegrateRangeReturnCode(code._range);
                mapping.Description = code._message;
                mapping.MapToCode = Convert.ToInt16(code._type);
                if (ShouldAddCode(mappings, mapping))
                {
                    RollingLog.Log("Mapping imported return code(s) {0}", mapping.ReturnCode);
                    mappings.Add(mapping);
                }
            }
            template.ReturnCodeMappings = mappings;
            template.Name = RCTSerializer.Name;
            template.Description = RCTSerializer.Description;
            template.Type = RCHelpers.FilterTypeToPackageType(RCTSerializer.Type);
            template.ID = -1;
            // DefaultAction keeps the template's default when the imported value is empty;
            // otherwise the value must parse as an integer.
            if (!string.IsNullOrEmpty(RCTSerializer.DefaultAction))
            {
                template.DefaultAction = DefaultActionHandler.GetInstance().GetDefaultActionFromInt(Convert.ToInt32(RCTSerializer.DefaultAction));
            }
            template.DefaultActionMessage = RCTSerializer.DefaultActionMessage;
            return template;
        }

        private bool ShouldAddCode(List<ReturnCodeMappingItem> mappings, ReturnCodeMappingItem map)
        {
            return !Contains(mappings, map) && !IsACollision(mappings, map);
        }

        /// <summary>
        /// Parses the new code and each accepted mapping into a single value or a range, comparing
        /// them in turn and stopping at the first hit. A new range collides if it overlaps an
        /// existing range or covers an existing single value. A new single value collides if it
        /// equals an existing single value or falls inside an existing range. For example, with 5
        /// already accepted, a new range from 1 to 10 is rejected.
        /// </summary>
        private bool IsACollision(List<ReturnCodeMappingItem> mappings, ReturnCodeMappingItem map)
        {
            bool collision = false;
            if (mappings == null || mappings.Count < 1 || map == null)
            {
                return collision;
            }
            InternalReturnCodeMappingItem newCode = InternalReturnCodeMappingItem.GetInstance();
            newCode.RawReturnCodeString = map.ReturnCode;
            newCode.Integrate();
            foreach (ReturnCodeMappingItem mapping in mappings)
            {
                InternalReturnCodeMappingItem existingCode = InternalReturnCodeMappingItem.GetInstance();
                existingCode.RawReturnCodeString = mapping.ReturnCode;
                existingCode.Integrate();
                if (newCode.IsRangeSelection())
                {
                    if (!existingCode.IsRangeCollision(newCode.RangeFrom, newCode.RangeTo) && !existingCode.IsRangeOverlappingSingle(newCode.RangeFrom, newCode.RangeTo))
                    {
                        continue;
                    }
                    RollingLog.Log("Not importing return code range {0} because it overlapped return code {1}", map.ReturnCode, existingCode.RawReturnCodeString);
                    collision = true;
                    break;
                }
                if (existingCode.IsSingleCollision(newCode.SingleValue) || existingCode.IsSingleInRangeCollision(newCode.SingleValue))
                {
                    RollingLog.Log("Not importing return code {0} because it overlapped return code {1}", map.ReturnCode, existingCode.RawReturnCodeString);
                    collision = true;
                    break;
                }
            }
            return collision;
        }

        /// <summary>
        /// Compares the raw code strings exactly, so the same codes written differently pass this
        /// check and are judged only by IsACollision.
        /// </summary>
        private bool Contains(List<ReturnCodeMappingItem> mappings, ReturnCodeMappingItem map)
        {
            bool found = false;
            if (mappings == null || mappings.Count < 1 || map == null)
            {
                return found;
            }
            foreach (ReturnCodeMappingItem mapping in mappings)
            {
                if (map.ReturnCode == mapping.ReturnCode)
                {
                    RollingLog.Log("Not importing duplicate return code(s) {0}", map.ReturnCode);
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Parses the range text and formats it again with RCHelpers.FormatRangeField, so imported
        /// ranges are stored and compared as strings in that one form.
        /// </summary>
        private string IntegrateRangeReturnCode(string rangeCode)
        {
            InternalReturnCodeMappingItem item = InternalReturnCodeMappingItem.GetInstance();
            item.RawReturnCodeString = rangeCode;
            item.Integrate();
            return RCHelpers.FormatRangeField(item);
        }
    }
}
