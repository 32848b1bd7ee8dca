/*
 * Copies an input license file to an output path and, for target versions 2.4, 2.3 and 2.2,
 * overwrites one byte at offset 17 of the copy with a version-specific value; the other supported
 * versions get an unchanged copy. Main parses the -v, -i and -o pairs into local strings and
 * tracks the outcome in the shared valid flag and msg text. It copies only when parsing left valid
 * set and count at 6. Every failure clears valid, and the last block prints either the stored
 * message or the success line.
 */
using System;
using System.IO;
using System.Linq;

namespace ZendeNor
{
    class LicenseConverter
    {
        /// <summary>
        /// Target versions are matched with exact string equality, so a value such as "4" or "4.00"
        /// is rejected.
        /// </summary>
        private const string version_4_0 = "4.0";
        private const string version_3_2 = "3.2";
        private const string version_3_1 = "3.1";
        private const string version_3_0 = "3.0";
        private const string version_2_4 = "2.4";
        private const string version_2_3 = "2.3";
        private const string version_2_2 = "2.2";

        /// <summary>
        /// At least six arguments are required before parsing starts, because each of the three
        /// options needs a value. Parsing errors other than an unknown option do not stop the loop,
        /// so a later error overwrites msg and only the last one is shown.
        /// </summary>
        static void Main(string[] args)
        {
            bool valid = true;
            string msg = string.Empty;

            if (args.Length >= 6)
            {
                string convertingVersion = String.Empty;
                string outputFile = String.Empty;
                string inputFile = String.Empty;
                int count = 0;

                for (int i = 0; i < args.Length; ++i)
                {
                    // Only the option name is lower-cased, so -V also matches; the value after it
                    // is read from args unchanged.
                    string arg = args[i].ToLower();

                    switch (arg)
                    {
                        case "-v":
                            if (++i < args.Length) // Version is given
                            {
                                convertingVersion = args[i];
                                count += 2;

                                if (!new string[] { version_4_0, version_3_2, version_3_1, version_3_0, version_2_4, version_2_3, version_2_2 }.Contains(convertingVersion))
                                {
                                    valid = false;
                                    msg = "Not supported version";
                                }
                            }
                            else
                            {
                                valid = false;
                                msg = "Converting version is not provided";
                            }
                            break;

                        case "-i":
                            if (++i < args.Length) // Input file is given
                            {
                                inputFile = args[i];
                                count += 2;
                            }
                            else
                            {
                                valid = false;
                                msg = "Input file is not provided";
                            }
                            break;
                        case "-o":
                            if (++i < args.Length) // Output file is given
                            {
                                outputFile = args[i];
                                count += 2;
                            }
                            else
                            {
                                valid = false;
                                msg = "Output file is not provided";
                            }
                            break;
                        default:
                            valid = false;
                            Console.WriteLine("Bad option: " + arg);
                            PrintHelp();
                            // Pushes i past the end so the loop stops; msg is not set here, so the
                            // bad option is reported only by the line above.
                            i = args.Length + 1;
                            break;
                    }
                }

                // Each of the three options adds 2, so 6 means all of them were parsed. A repeated
                // option also adds 2, so "-v 2.4 -v 2.3 -i f" reaches 6 without an output path and
                // fails later at the copy; more than 6 means an option was repeated.
                if (valid && count == 6)
                {
                    if (File.Exists(inputFile))
                    {
                        try
                        {
                            // Because overwrite is true, an existing output file is replaced, and
                            // the patch below works on the copy without touching the input.
                            File.Copy(inputFile, outputFile, true);
                        }
                        catch (Exception)
                        {
                            valid = false;
                            msg = "Can't create the Output file";
                        }
                        if(valid)
                        {
                            try
                            {
                                // If this step fails, the unpatched copy stays on disk and only
                                // the message reports the error.
                                using (Stream fileStream = File.Open(outputFile, FileMode.Open))
                                {
                                    // Only these targets change the file, and each branch
                                    // overwrites exactly one byte, the eighteenth; 4.0 and the 3.x
                                    // versions keep the copy identical to the input.
                                    if (convertingVersion == version_2_4)
                                    {
                                        fileStream.Position = 17;
                                        fileStream.Write(new byte[] { 25 }, 0, 1);
                                    }
                                    else if(convertingVersion == version_2_3 || convertingVersion == version_2_2)
                                    {
                                        fileStream.Position = 17;
                                        fileStream.Write(new byte[] { 20 }, 0, 1);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                valid = false;
                                msg = "Error occured during conversion";
                            }
                        }
                    }
                    else
                    {
                        valid = false;
                        msg = "Input file does not exists";
                    }
                }
                else if (valid)
                {
                    valid = false;
                    msg = "An option is given more than once";
                }
            }
            else
            {
                valid = false;
                Console.WriteLine("All required arguments are not provided");
                PrintHelp();
            }

            if(!valid)
            {
                // The bad-option and too-few-arguments paths print their own text and leave msg
                // empty, so nothing more is printed for them.
                if (msg != string.Empty)
                {
                    Console.WriteLine("Error: " + msg);
                }
            }
            else
            {
                Console.WriteLine("Conversion Succeeded");
            }
        }

        static void PrintHelp()
        {
            Console.WriteLine("\n\nConverts latest SELLEZO license to an older version, to become compatible with old SELLEZO firmware\n");

            Console.WriteLine("Usage:\tZendeNor -v version -i input_file_path -o output_file_path\n");

            Console.WriteLine("Options:\t");
            Console.WriteLine("\t-v:\tVersion of the SELLEZO firmware to which license should be converted. Supported versions are 4.0, 3.2, 3.1, 3.0, 2.4, 2.3 and 2.2");
            Console.WriteLine("\t-i:\tInput file path. This should be a latest ScanDevice license file");
            Console.WriteLine("\t-o:\tOutput file path");

            // Waits for a key press after the help text, so a run with bad arguments blocks until
            // input arrives.
            Console.ReadKey();
        }
    }
}
