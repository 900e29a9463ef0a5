using System;
using System.Text;
using System.IO;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace _DiscDll
{
    public class Crypto
    {
        // Placeholder values; supply the deployed key and IV.
        private byte[] Key = { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF };
        private byte[] IV = { 0x10, 0x32, 0x54, 0x76, 0x98, 0xBA, 0xDC, 0xFE };

        public string[] padding = { "       ", "      ", "     ", "    ", "   ", "  ", " " };

        public Crypto()
        {
        }

        /// <summary>
        /// Cryptography.
        /// </summary>
        public string Encrypto(string strEncrypt)
        {
            System.Text.ASCIIEncoding objASCIIEncoder = new System.Text.ASCIIEncoding();
            DESCryptoServiceProvider objDES = new DESCryptoServiceProvider();
            byte[] strEncryptEncodeBytes;
            byte[] bytes;
            string strEncrypt_enc = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(strEncrypt));
            int iMod = strEncrypt_enc.Length % 8;
            if (iMod != 0)
                strEncrypt_enc += padding[iMod - 1];
            //현재의 키와 초기화 백터를 이용하여 암호화 스트림을 수행합니다. 
            objDES.Key = Key;
            objDES.IV = IV;
            ICryptoTransform objCryptoTransform = objDES.CreateEncryptor(Key, IV);

            //메모리 스트림을 생성합니다. 
            MemoryStream objMemoryStream = new MemoryStream();
            CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objCryptoTransform, CryptoStreamMode.Write);

            //문자열을 배열로 변환합니다. 
            bytes = objASCIIEncoder.GetBytes(strEncrypt_enc);
            objCryptoStream.Write(bytes, 0, bytes.Length);
            objCryptoStream.FlushFinalBlock();

            //메모리 스트림에 저장했기때문에 다시 가져옵니다.
            strEncryptEncodeBytes = objMemoryStream.ToArray();
            //암호화된 문자열을 MIME Base64숫자 배열로 변환하여 출력합니다.
            return (System.Convert.ToBase64String(strEncryptEncodeBytes));
        }

        /// <summary>
        /// Decryption
        /// </summary>
        public string Decrypto(string strDecrypt)
        {
            System.Text.ASCIIEncoding objASCIIEncoder = new System.Text.ASCIIEncoding();
            DESCryptoServiceProvider objDES = new DESCryptoServiceProvider();

            byte[] strDecryptByte;                  // 복원코드를 담을 배열
            byte[] strDecryptEncodeBytes = System.Convert.FromBase64String(strDecrypt); // 복호화를 수행할 문자열 str을 암호화 할때 사용하였던 인코딩으로 바이트 배열을 만듦.

            // 현재의 키와 초기화 백터를 이용해 복호화스트림을 만듬.
            objDES.Key = Key;
            objDES.IV = IV;
            ICryptoTransform objCryptoTransform = objDES.CreateDecryptor(Key, IV);

            // 암호화 되었던 문자열을 담은 배열을 이용해 메모리스트림 생성.
            MemoryStream objMemoryStream = new MemoryStream(strDecryptEncodeBytes);
            CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objCryptoTransform, CryptoStreamMode.Read);

            // 복호화될 문자열의 크기를 메모리스트림의 크기로 지정하고 복호화 수행.
            strDecryptByte = new byte[strDecryptEncodeBytes.Length];
            int iRead = 0, iCount;
            while (iRead < strDecryptByte.Length && (iCount = objCryptoStream.Read(strDecryptByte, iRead, strDecryptByte.Length - iRead)) > 0)
                iRead += iCount;

            // 복호화작업이 끝난 바이트 배열을 texpass에 인코딩하여 저장.
            string texPass = objASCIIEncoder.GetString(strDecryptByte);

            // '\0'가 나오는 부분 이후로 제거
            int iDecrypt = texPass.IndexOf('\0');
            if (iDecrypt != -1)
            {
                texPass = texPass.Substring(0, iDecrypt);
                texPass.Trim();
            }

            byte[] asd = System.Convert.FromBase64String(texPass);

            return System.Text.Encoding.UTF8.GetString(asd);
        }
    }
}
