// Replacement (stand-in) for the maker's native mailer VanMail.dll: the same calls, handed on to System.Net.Mail.
// It keeps one mail at a time (attachments last until it is sent); Login and Send return a negative number on failure.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Mail;

public static class VanMail
{
    private static SmtpClient client;
    private static string sender;
    private static string receiver;
    private static string subject;
    private static string body;
    private static readonly List<string> affixes = new List<string>();

    public static int Login(string host, string user, string pass, int portNumber)
    {
        if (string.IsNullOrEmpty(host) || portNumber <= 0)
        {
            return -1;
        }
        client = new SmtpClient(host, portNumber);
        client.Credentials = new NetworkCredential(user, pass);
        return 0;
    }

    public static void SetAddress(string from, string to)
    {
        sender = from;
        receiver = to;
    }

    public static void RemoveAllAffix()
    {
        affixes.Clear();
    }

    public static bool AddAffixPath(string path)
    {
        affixes.Add(path);
        return System.IO.File.Exists(path);
    }

    public static void SetMail(string mailSubject, string mailBody)
    {
        subject = mailSubject;
        body = mailBody;
    }

    public static int Send()
    {
        try
        {
            using (MailMessage message = new MailMessage(sender, receiver, subject, body))
            {
                foreach (string path in affixes)
                {
                    message.Attachments.Add(new Attachment(path));
                }
                client.Send(message);
            }
            return 0;
        }
        catch (Exception ex)
        {
            Trace.WriteLine("VanMail.Send: " + ex.Message);
            return -2;
        }
        finally
        {
            affixes.Clear();
        }
    }
}
