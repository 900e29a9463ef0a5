/*
 * Generates random PINs from an alphabet, six decimal digits by default, drawing each character
 * from a cryptographic random number generator.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Mobile.Business
{
    namespace AndroidOem
    {
        public class PinHelper
        {
            public const int DefaultPinLength = 6;
            public static readonly char[] DefaultAlphabet = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };    
            /// <summary>
            /// Size of an Int32, four bytes, drawn for each character.
            /// </summary>
            public static readonly int SizeInBytes = Marshal.SizeOf(typeof(Int32));
            
            private RandomNumberGenerator _rng;
            private char[] _alphabet;
            private int _pinLength;

            /// <summary>
            /// The only public constructor, so every instance uses the default length and alphabet.
            /// </summary>
            public PinHelper() : this(DefaultPinLength, DefaultAlphabet) { }

            private PinHelper(int pinLength, char[] alphabet)
            {
                _pinLength = pinLength;
                _alphabet = alphabet;

                _rng = RandomNumberGenerator.Create();
            }

            public string GeneratePin()
            {
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < _pinLength; i++)
                {
                    sb.AppendFormat("{0}", GetRandomChar());
                }

                return sb.ToString();
            }

            private char GetRandomChar()
            {
                byte[] bytes = new byte[SizeInBytes];
                _rng.GetBytes(bytes);

                // Reduces the four random bytes read as an unsigned value modulo the alphabet
                // size; for example, 1234567 modulo 10 is 7, which picks '7'.
                int index = (int)(BitConverter.ToUInt32(bytes, 0) % _alphabet.Length);
                return _alphabet[index];
            }
        }
    }
}
