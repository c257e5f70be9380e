/*
 * Reads command-line switches and writes one key into an INI file through the Win32 profile API.
 * Main scans every argument for the -INI:, -SECTION:, -KEY: and -VALUE: prefixes and for a help
 * switch, then prints a version banner. It then shows help, writes the value through
 * IniWriteValue, or reports an error and exits with code 1.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace IniFileManipulator
{
    internal class Program
    {
        /// <summary>
        /// WritePrivateProfileString returns zero when the write fails, and IniWriteValue relies on
        /// that.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);


        private static void Main(string[] args)
        {
            string Ini = string.Empty;
            string Section = string.Empty;
            string Key = string.Empty;
            string Value = string.Empty;
            bool Help = false;
            
            // Prefixes match regardless of case, but each value keeps its original case. A
            // repeated switch overwrites the earlier one, and unrecognised arguments are ignored.
            foreach (string param in args)
            {

                if (param.ToUpper().StartsWith("-INI:"))
                {
                    // The slice removes the five-character "-INI:" prefix, so "-ini:C:\a.ini"
                    // yields "C:\a.ini". The other switches cut by their own prefix lengths.
                    Ini = param.Substring(5);
                }
                else
                    if (param.ToUpper().StartsWith("-SECTION:"))
                {
                    Section = param.Substring(9);
                }
                else
                        if (param.ToUpper().StartsWith("-KEY:"))
                {
                    Key = param.Substring(5);
                }
                else
                            if (param.ToUpper().StartsWith("-VALUE:"))
                {
                    Value = param.Substring(7);
                }
                else
                                if ((param.ToUpper().StartsWith("-?")) || (param.ToUpper().StartsWith("-H")))
                {
                    Help = true;
                }


            }

            Console.WriteLine("torneTec INI File Manipulator " + Assembly.GetExecutingAssembly().GetName().Version.ToString());
            Console.WriteLine();

            // Help wins even when all four values are supplied, and the process exits with code 0.
            if (Help)
            {
                Console.WriteLine("-INI: Full path to the INI file to be manipulated");
                Console.WriteLine("-SECTION: Section in the INI file");
                Console.WriteLine("-KEY: Key in the INI file");
                Console.WriteLine("-VALUE: Value of the key");
            }
            else

                    if (!string.IsNullOrEmpty(Ini) && !string.IsNullOrEmpty(Section) && !string.IsNullOrEmpty(Key) && !string.IsNullOrEmpty(Value))
            {
                try
                {
                    IniWriteValue(Ini, Section, Key, Value);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error while manipulating INI file!");
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                    // Exit code 1 is shared by a failed write and wrong parameters.
                    Environment.Exit(1);
                }
            }
            else
            {
                Console.WriteLine("Wrong parameters");
                Environment.Exit(1);
            }

        }
        /// <summary>
        /// Turns a zero result from the API into an IOException, which Main catches and reports.
        /// </summary>
        public static void IniWriteValue(string iniFile, string Section, string Key, string Value)
        {
            if (WritePrivateProfileString(Section, Key, Value, iniFile) == 0)
            {
                throw new IOException("Could not write " + iniFile);
            }
        }
    }
}
