/*
 * Normalizes a phone number for dialing by keeping only digits and upper-case letters. If the
 * result looks like a North American number, its letters are then converted to their keypad
 * digits. Letters in numbers that fail the check are kept as they are. GetStandardPhoneNumber is
 * the only public entry and calls the helpers in that order.
 */
namespace Mobile.Business {
    public class PhoneNumber {
        // Function for mapping NANP (North American Numbering Plan) dial pad alpha characters to phone number digits.
        // Returns '\0' if there is no phone number digit corresponding to the alpha character
        private static char MapNANPCharToNumber(char NANPChar) {
            // Input must be upper case; lower-case letters and symbols fall through to '\0'. Q
            // maps to 7 and Z to 9, so every upper-case letter has a digit.
            char numberChar = '\0';

            if (NANPChar >= '0' && NANPChar <= '9') {
                numberChar = NANPChar;
            } else if (NANPChar >= 'A' && NANPChar <= 'C') {
                numberChar = '2';
            } else if (NANPChar >= 'D' && NANPChar <= 'F') {
                numberChar = '3';
            } else if (NANPChar >= 'G' && NANPChar <= 'I') {
                numberChar = '4';
            } else if (NANPChar >= 'J' && NANPChar <= 'L') {
                numberChar = '5';
            } else if (NANPChar >= 'M' && NANPChar <= 'O') {
                numberChar = '6';
            } else if (NANPChar >= 'P' && NANPChar <= 'S') {
                numberChar = '7';
            } else if (NANPChar >= 'T' && NANPChar <= 'V') {
                numberChar = '8';
            } else if (NANPChar >= 'W' && NANPChar <= 'Z') {
                numberChar = '9';
            }

            return numberChar;
        }

        // Function for determining whether a stripped phone number a NANP number 
        //   of the form [+1][NPA-]NXX-XXXX or NXX-XXXX
        // Numbers are considered NANP if they:
        //   - Contain the country code "1"
        //     or
        //   - Match one of the two NANP formats.
        //     Since both NANP formats can be extracted from the longer country code format,
        //     this is accomplished by checking for a seven or 10 digit number who's next to
        //     last three digits match the NXX criteria.  The "Office" or "Exchange Code" must 
        //     match the format NXX:
        //         N - A value between 2 and 9, inclusive.
        //         X - Any value between zero and nine, inclusive.
        //         For example, 555 and 400 are valid exchange codes, but 155 is not.
        // Note: Extensions, though possibly represented as "1-555-1234x99", are not considered 
        //   to be part of the actual phone number (and in this case "x99" would not be stripped).
        //   The function does not strip extensions (if it is passed a phone number with an extension
        //   it will attempt to verify whether the number itself is NANP, and will not attempt to strip
        //   the extension.
        private static bool IsNANP(string phoneNumber) {
            // Positions are counted from the end, so any prefix is allowed. Index Length-7 is the
            // first exchange digit, and Length-10 and Length-9 are the first two area code digits.
            // Example: 1800FLOWERS (length 11) has 'F' at Length-7, which maps to 3, then '8' and
            // '0' at the area code positions, so it is NANP. Characters before the last ten are
            // not checked.
            bool bIsNANP = false;

            if (phoneNumber != null && phoneNumber.Length >= 7) {
                char next2LastDigit = MapNANPCharToNumber(phoneNumber.ToCharArray()[phoneNumber.Length - 7]);
                if (next2LastDigit >= '2' && next2LastDigit <= '9') {
                    // Seven to nine characters skip the area code check and count as NANP once the
                    // exchange digit passes.
                    if (phoneNumber.Length >= 10) {
                        // Check if this is a full "1-NXX-NXX-XXXX" or 10 digit number sans country code ("NXX-NXX-XXXX") number by checking the next 2 digit
                        char firstDigit = MapNANPCharToNumber(phoneNumber.ToCharArray()[phoneNumber.Length - 10]);
                        if (firstDigit >= '2' && firstDigit <= '9') {
                            char next2FirstDigit = MapNANPCharToNumber(phoneNumber.ToCharArray()[phoneNumber.Length - 9]);
                            // The second area code digit must be 0 to 8.
                            if (next2FirstDigit >= '0' && next2FirstDigit <= '8') {
                                bIsNANP = true;
                            }
                        }
                    } else {
                        bIsNANP = true;
                    }
                }
            }

            return bIsNANP;
        }


        // Function for stripping all of the non-numeric characters out as well as any letters 
        //   for North American Numbering Plan numbers.  Letters are restricted to the NANP format,
        //   and only correspond to the three digits in the middle of the NANP phone numbers.  These
        //   numbers are the last 10 digits of an "1-AAA-BBB-CCCC" formatted number where AAA is the 
        //   area code, BBB is the prefix, and CCCC is the line number.
        //   These is no check to see whether a number comes out to be NANP. So the caller of this function
        //   will typically call IsNANP right after calling this function to figure out whether the result is a NANP
        //   or not. GetSrtripedPhoneNumber is an internal function.
        private static string GetSrtripedPhoneNumber(string phoneNumber) {
            // Keeps only 0-9 and A-Z, so spaces, punctuation, '+' and lower-case letters are
            // dropped: "+1 (800) flowers" becomes "1800". Null input yields an empty string.
            var strippedNumber = new string('\0', 0);

            if (phoneNumber != null) {
                foreach (char c in phoneNumber) {
                    if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z')) {
                        strippedNumber += c;
                    }
                }
            }

            return strippedNumber;
        }

        // Function for stripping NANP letters out and converting them into their NANP phone number number
        // equivalents.  Letters are restricted to the NANP format, and only correspond to the three digits 
        // in the middle of the NANP phone numbers. 
        private static string GetStandardNANPNumber(string strippedNumber) {
            string standardNANPNumber = "";

            if (strippedNumber != null) {
                foreach (char c in strippedNumber) {
                    // Every character coming from GetSrtripedPhoneNumber maps to a digit, so the
                    // length is preserved: 1800FLOWERS becomes 18003569377.
                    standardNANPNumber += MapNANPCharToNumber(c);
                }
            }

            return standardNANPNumber;
        }

        // This function dials numeric characters as-is and translates alpha characters to their numeric equivalents
        // (for North American Numbering Plan phone numbers), then strips non-dialable characters
        public static string GetStandardPhoneNumber(string phoneNumber) {
            // Returns null only for null input. Example: "555-ABC1" strips to 555ABC1 (length 7).
            // Its Length-7 character is '5', so it counts as NANP and becomes 5552221.
            string standardPhoneNumber = null; // evil default

            if (phoneNumber != null) {
                standardPhoneNumber = GetSrtripedPhoneNumber(phoneNumber);
                if (IsNANP(standardPhoneNumber))
                    standardPhoneNumber = GetStandardNANPNumber(standardPhoneNumber);
            }

            return standardPhoneNumber;
        }
    }
}
