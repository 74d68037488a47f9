using System;

namespace OkoMailTools
{
    /// <summary>
    /// Does the COM host's part: reads the body of the .eml file named first, then tells which
    /// element and link start at each text position that follows.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            ImyEmail mail = new Mail();
            string body = mail.GetBody(args[0]);
            Console.WriteLine(mail.IsHTML());
            Console.WriteLine(body);
            for (int i = 1; i < args.Length; i++)
            {
                int pos = int.Parse(args[i]);
                Console.WriteLine("{0}\t{1}\t{2}", pos, mail.GetTypeFromPos(pos), mail.GetHrefFromPos(pos));
            }
        }
    }
}
