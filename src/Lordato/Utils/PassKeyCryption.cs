using System;
using System.Collections.Generic;

namespace Lordato.Utils
{
    public class PassKeyCryption
    {
        /// <summary>
        /// Encodes the given string into an encrypted passkey
        /// The output should be 4 characters in length and only contain capital letters
        /// </summary>
        /// <param name="gt">The gamertag to encode</param>
        /// <returns>The encoded passkey</returns>
        public static string toPassKey(string gt)
        {
            //Calculate the sum of the numbers
            int sum = 0;
            for (int i = 0; i < gt.Length; i++)
            {
                sum += gt[i];
            }

            /*
             * passkey is 4 digits so remove numbers in front until 4 digits long
             */

            string passkey = sum.ToString();
            while (passkey.Length < 4)
            {
                passkey += '0';
            }
            while (passkey.Length > 4)
            {
                passkey = passkey.Remove(0, 1);
            }

            //Replace numbers with letters
            passkey = passkey.Replace('0', 'G');
            passkey = passkey.Replace('1', 'E');
            passkey = passkey.Replace('2', 'R');
            passkey = passkey.Replace('3', 'T');
            passkey = passkey.Replace('4', 'C');
            passkey = passkey.Replace('5', 'A');
            passkey = passkey.Replace('6', 'S');
            passkey = passkey.Replace('7', 'S');
            passkey = passkey.Replace('8', 'G');
            passkey = passkey.Replace('9', 'E');


            //Return
            return passkey;
        }

        //Useful for loading the passkey on level build
        public static string CurrentPassKey = "";
    }
}
