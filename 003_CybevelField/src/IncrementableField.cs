/*
 * Holds a text label that can count a trailing decimal number up or down, or be cleared, depending
 * on which of two mutually exclusive modes is on. InitLabelInc prepares a label by appending "-1"
 * when it has no trailing digit. NextLabel and PreviousLabel split Text into a prefix and its
 * trailing digit run, then rewrite the number keeping its digit width. UninitLabelInc strips a
 * zero counter and its dash. Each method changes Text in place and returns it, so successive calls
 * build on the same state; with neither mode on, InitLabelInc and UninitLabelInc return Text
 * unchanged.
 */
namespace Cybevel.Field
{
    public class IncrementableField
    {
        private bool autoIncrement;
        private bool bAutoClear;

        public string Header
        {
            get
            {
                return _Header;
            }
            set
            {
                _Header = value;
            }
        }
        private string _Header;

        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;
            }
        }
        private string _Text;

        public IncrementableField()
        {
            Text = string.Empty;
            bAutogen = false;
            iAutogenIndex = 0;
        }

        /// <summary>
        /// Auto-increment and AutoClear exclude each other: turning either one on switches the
        /// other off.
        /// </summary>
        public bool bAutoIncrement
        {
            get
            {
                return autoIncrement;
            }
            set
            {
                // The change check stops the two setters from calling each other forever: turning
                // this on sets AutoClear false, whose setter stores false and, seeing false, makes
                // no call back.
                if (bAutoIncrement != value)
                {
                    autoIncrement = value;
                    if (bAutoIncrement)
                    {
                        AutoClear = false;
                    }
                }
            }
        }

        public bool AutoClear
        {
            get
            {
                return bAutoClear;
            }
            set
            {
                if (AutoClear != value)
                {
                    bAutoClear = value;
                    if (AutoClear)
                    {
                        bAutoIncrement = false;
                    }
                }
            }
        }

        public bool bAutogen
        {
            get
            {
                return _bAutogen;
            }
            set
            {
                _bAutogen = value;
            }
        }
        private bool _bAutogen;

        public int iAutogenIndex
        {
            get
            {
                return _iAutogenIndex;
            }
            set
            {
                _iAutogenIndex = value;
            }
        }
        private int _iAutogenIndex;

        public string InitLabelInc()
        {
            // Only labels that end in a non-digit get a counter, so "Box" becomes "Box-1" while
            // "Box2" and an empty label stay as they are.
            if (bAutoIncrement && !string.IsNullOrEmpty(Text) && !char.IsDigit(Text[Text.Length - 1]))
            {
                Text += "-1";
            }

            return Text;
        }

        public string NextLabel()
        {
            if (bAutoIncrement)
            {
                int iTemp;
                string strTemp = "";
                string strNotDigit = "";
                bool bFoundLast = false;

                // Scans from the end: trailing digits gather in strTemp, and from the first
                // non-digit onward every remaining character goes to strNotDigit, so "A-009"
                // splits into "A-" and "009".
                for (int i = Text.Length - 1; i >= 0; i--)
                {
                    // Find the next digit from the end of the string
                    if (!bFoundLast)
                    {
                        if (char.IsDigit(Text[i]))
                        {
                            strTemp = Text[i] + strTemp;
                        }
                        else
                        {
                            bFoundLast = true;
                        }
                    }

                    if (bFoundLast)
                    {
                        strNotDigit = Text[i] + strNotDigit;
                    }
                }

                //The value to increment is now in strTemp

                //Counter the leading zero issue.  If there are 3 digits in the string then
                //the number of leading zeros is 2, or one less than the total digits.

                //determine the number of digits
                if (int.TryParse(strTemp, out iTemp))
                {
                    int iDigits = strTemp.Length;
                    // Adding one to int.MaxValue throws OverflowException here rather than
                    // wrapping to a negative number.
                    int iTemp2 = checked(iTemp + 1);
                    // The "D" format pads to the old width but does not truncate: "009" becomes
                    // "010", while "999" becomes "1000".
                    strTemp = iTemp2.ToString("D" + iDigits.ToString());
                }

                // If parsing failed, because there were no trailing digits or they do not fit in
                // an int, strTemp still holds the original digits and Text is rebuilt unchanged;
                // an empty Text stays empty.
                Text = strNotDigit + strTemp;
            }
            else if (AutoClear)
            {
                Text = string.Empty;
            }

            return Text;
        }

        public string PreviousLabel()
        {
            if (bAutoIncrement)
            {
                int iTemp;
                string strTemp = "";
                string strNotDigit = "";
                bool bFoundLast = false;

                for (int i = Text.Length - 1; i >= 0; i--)
                {
                    // Find the next digit from the end of the string
                    if (!bFoundLast)
                    {
                        if (char.IsDigit(Text[i]))
                        {
                            strTemp = Text[i] + strTemp;
                        }
                        else
                        {
                            bFoundLast = true;
                        }
                    }

                    if (bFoundLast)
                    {
                        strNotDigit = Text[i] + strNotDigit;
                    }
                }

                //The value to increment is now in strTemp

                //Counter the leading zero issue.  If there are 3 digits in the string then
                //the number of leading zeros is 2, or one less than the total digits.

                //determine the number of digits
                if (int.TryParse(strTemp, out iTemp))
                {
                    int iDigits = strTemp.Length;
                    // The counter stops at zero: "A-010" becomes "A-009", but "A-000" stays
                    // "A-000".
                    int iTemp2 = iTemp > 0 ? checked(iTemp - 1) : iTemp;
                    strTemp = iTemp2.ToString("D" + iDigits.ToString());
                }

                // As in NextLabel, a label whose trailing digits could not be parsed is put back
                // together as it was.
                Text = strNotDigit + strTemp;
            }
            else if (AutoClear)
            {
                Text = string.Empty;
            }


            return Text;
        }

        public string UninitLabelInc()
        {
            if (bAutoIncrement)
            {

                int iTemp;
                string strTemp = "";
                string strNotDigit = "";
                bool bFoundLast = false;

                for (int i = Text.Length - 1; i >= 0; i--)
                {
                    // Find the next digit from the end of the string
                    if (!bFoundLast)
                    {
                        if (char.IsDigit(Text[i]))
                        {
                            strTemp = Text[i] + strTemp;
                        }
                        else
                        {
                            bFoundLast = true;
                        }
                    }

                    if (bFoundLast)
                    {
                        strNotDigit = Text[i] + strNotDigit;
                    }
                }

                //The value to increment is now in strTemp
                if (int.TryParse(strTemp, out iTemp))
                {
                    // Only a trailing number equal to zero is removed; any other count leaves Text
                    // unchanged. Both "Box-0" and "Box-00" qualify.
                    if (iTemp == 0)
                    {
                        Text = strNotDigit;
                        // The length check covers labels that were all digits, such as "0", which
                        // leave an empty prefix. A dash ending the prefix is dropped as well, so
                        // "Box-0" returns to "Box".
                        if (Text.Length > 0 && Text[Text.Length - 1].ToString() == "-")
                        {
                            //remove the "-" that was added identitically as InitLabelInc method was called
                            Text = Text.Substring(0, Text.Length - 1);
                        }
                    }
                }
            }
            else if (AutoClear)
            {
                Text = string.Empty;
            }

            return Text;
        }
    }
}
