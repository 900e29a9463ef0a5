/*
 * Shows certificate properties in a property grid and loads them from disk. CertContentConverter
 * renders a Base64CertificateData value only as a localized "initialized" or "uninitialized" word,
 * so the certificate bytes never appear in the grid. UICertificateDataEditor opens a modal file
 * picker for a PKCS#12 file and returns its bytes as a new Base64CertificateData with Base64 text.
 */
using Mobile.Public.Configurations;
using Mobile.WinUI.Framework;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;

namespace Mobile.WinUI.Policies
{
    public class CertContentConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Both labels are fetched once in the constructor, so a language change while the
        /// converter exists is not picked up.
        /// </summary>
        private string _uninitializedText;
        private string _initializedText;

        public CertContentConverter()
        {
            // The MobileServices singleton must be ready before the grid creates this converter,
            // because the constructor calls it at once.
            IMobileServices mobileServices = MobileServices.GetInstance();
            _uninitializedText = mobileServices.GetLocalizedString("Value_Uninitialized");
            _initializedText = mobileServices.GetLocalizedString("Value_Initialized");
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(Base64CertificateData))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // A null value and a value whose Data is null or empty both give the uninitialized
                // text. Any other Base64CertificateData gives the initialized text, whatever its
                // content.
                if (value == null)
                {
                    return _uninitializedText;
                }
                else if (value is Base64CertificateData)
                {
                    Base64CertificateData certData = (Base64CertificateData)value;
                    if (certData.Data == null || certData.Data.Length == 0)
                    {
                        return _uninitializedText;
                    }
                    else
                    {
                        return _initializedText;
                    }
                }
            }
            // Other destination types, and string requests for values that are not
            // Base64CertificateData, fall through to the default conversion.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class UICertificateDataEditor : UITypeEditor
    {
        public UICertificateDataEditor()
        {
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Title = MobileServices.GetInstance().GetLocalizedString("Title_ChoosePKCS12File");
            openFileDialog.Filter = "PKCS#12|*.p12";

            // The Microsoft.Win32 dialog returns a nullable bool. A null result is treated the
            // same as Cancel.
            bool dialogResult = openFileDialog.ShowDialog() ?? false;
            if (dialogResult)
            {
                byte[] data = null;
                // FileMode.Open requires the chosen file to exist. The using block closes the file
                // after the single ReadBytes call reads its whole length.
                using (System.IO.FileStream sourceStream = new System.IO.FileStream(openFileDialog.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    System.IO.BinaryReader source = new System.IO.BinaryReader(sourceStream);
                    // Convert.ToInt32 throws OverflowException for a file longer than
                    // Int32.MaxValue bytes.
                    data = source.ReadBytes(Convert.ToInt32(source.BaseStream.Length));
                }

                // A new object is returned each time rather than changing the old value, so the
                // grid sees a changed value and stores it.
                return new Base64CertificateData(System.Reflection.Assembly.GetExecutingAssembly())
                {
                    Data = Convert.ToBase64String(data)
                };
            }

            // When the user cancels, the incoming value is returned unchanged, and the property
            // keeps what it had.
            return value;
        }
    }
}
