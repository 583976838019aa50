/*
 * Sends feedback mail, or a download-error report, through the native VanMail library using SMTP
 * settings fetched from a configured URL. A queue method stores the message fields and calls
 * DownloadSettings, which starts an asynchronous download. Its completion handler passes the
 * returned XML to ParseSettings, which fills the host, user, password and port fields and then
 * calls SendMail to log in and send. LogIn runs each of those four values through Decode, which
 * undoes a base64 step and then XORs the result with a repeating key. Results reach the registered
 * SendResultHandler delegates as a single bool.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.IO;
using ZALRELIN.Common;


/// <summary>
/// 通过VanMail.dll发送反馈邮件
/// </summary>
public class FeedbackMailer
{
    /// <summary>
    /// 反馈的三种种类分别为：
    /// Contact -- 联系我们,
    /// Error -- 软件出现问题， 
    /// Tips -- 给出建议
    /// </summary>
    private static string[] CategoryKeys = new string[]
	{
		"client:contact",
		"client:error",
		"client:tips"
	};

    /// <summary>
    /// 反馈的三种种类对应而后的邮件的标题
    /// </summary>
    private static string[] CategoryTitles = new string[]
	{
		"Contact from product",
		"Error from product",
		"Tips from product"
	};

    /// <summary>
    /// Decode XORs each character with the key character at the same position, repeating the key
    /// every DecodeKey.Length characters.
    /// </summary>
    private static string DecodeKey = "erahsrednow";
    private const string MailLibrary = "VanMail.dll";
    /// <summary>
    ///  反馈信息的一种种类
    /// </summary>
    public enum MailCategory
    {
        Contact,
        Error,
        Tips
    }

    /// <summary>
    /// Delegate
    /// </summary>
    public delegate void SendResultHandler(bool succeeded);

    /// <summary>
    /// These four settings fields hold the encoded text from the settings XML until LogIn decodes
    /// them in place.
    /// </summary>
    private string hostName = string.Empty;
    private string userName = string.Empty;
    private string password = string.Empty;
    private string systemInfo = string.Empty;
    private string mailContent = string.Empty;
    private string attachmentPath = string.Empty;
    private string recipient = string.Empty;
    private string port = string.Empty;
    /// <summary>
    /// Read once, when the instance is created, and reused by every queue call.
    /// </summary>
    private string settingsUrl = AppSettings.Instance.GetGeneralSettings().GetSmtpInfoUrl();

    /// <summary>
    /// Combined by AddResultHandler and RemoveResultHandler; it is null while no handler is
    /// attached, so every invocation checks for null first.
    /// </summary>
    private FeedbackMailer.SendResultHandler resultHandler;
    private WebClient webClient;
    private int toolCategory;
    private FeedbackMailer.MailCategory category;

    /// <summary>
    /// Set by the queue methods; SendMail reads it to choose between the stored subject and a built
    /// subject with attachment.
    /// </summary>
    private bool isDownloadError;
    private string downloadErrorSubject;
    public FeedbackMailer()
    {
        // One WebClient serves every settings download this instance makes.
        this.webClient = new WebClient();
    }
    public void AddResultHandler(FeedbackMailer.SendResultHandler handler)
    {
        this.resultHandler += handler;
    }
    public void RemoveResultHandler(FeedbackMailer.SendResultHandler handler)
    {
        this.resultHandler -= handler;
    }
    private bool LogIn()
    {
        // With no hostname from the settings, the mailer reports failure without calling the
        // library.
        if (string.IsNullOrEmpty(this.hostName))
        {
            return false;
        }
        // Decoding overwrites the fields, so from here on they hold the plain values passed to the
        // library.
        this.hostName = this.Decode(this.hostName, true);
        this.userName = this.Decode(this.userName, true);
        this.password = this.Decode(this.password, true);
        this.port = this.Decode(this.port, true);
        // Text that is not a number makes Convert.ToInt32 throw; the exception reaches the catch
        // in ParseSettings, which reports false.
        int portNumber = Convert.ToInt32(this.port);
        bool result = true;
        int logInResult = VanMail.Login(this.hostName, this.userName, this.password, portNumber);
        // A negative return from the library means the login failed; that code is written to the
        // log.
        if(logInResult < 0)
        {
            Logger.Write(String.Format("FeedBack Login Fail,hostName={0},userName ={1},portN={2}, LoginFailResean={3}", this.hostName, this.userName, portNumber, logInResult),LogLevel.All);
            result = false;
        }
        return result;
    }

    /// <summary>
    /// 发送反馈邮件
    /// </summary>
    /// <param name="systemInfo">操作系统信息</param>
    /// <param name="recipient">收件人地址</param>
    /// <param name="toolCategory">工具类别</param>
    /// <param name="content">邮件内容</param>
    public void QueueMail(string systemInfo, string recipient, int toolCategory, string content, FeedbackMailer.MailCategory mailCategory)
    {
        // An empty attachment path tells SendMail to skip the attachment step.
        this.QueueMailWithAttachment(systemInfo, recipient, toolCategory, content, string.Empty, mailCategory);
    }

    /// <summary>
    /// 发送带附件的反馈邮件
    /// </summary>
    /// <param name="systemInfo">操作系统信息</param>
    /// <param name="recipient">收件人地址</param>
    /// <param name="toolCategory">工具类别</param>
    /// <param name="content">邮件内容</param>
    /// <param name="attachment">附件的路径</param>
    public void QueueMailWithAttachment(string systemInfo, string recipient, int toolCategory, string content, string attachment, FeedbackMailer.MailCategory mailCategory)
    {
        this.systemInfo = systemInfo;
        this.recipient = recipient;
        this.toolCategory = toolCategory;
        this.mailContent = content;
        this.attachmentPath = attachment; //抽取的附件的路径
        this.category = mailCategory;
        // Cleared so that an earlier QueueDownloadError call does not change how this mail's
        // subject is chosen.
        this.isDownloadError = false;
        Logger.Write(String.Format("feedback SendMailToCBS Fail CheckUrl,urlPath={0}", this.settingsUrl), LogLevel.All);
        // Returns at once; the mail is sent later, when the download completes.
        this.DownloadSettings(this.settingsUrl);
    }

    /// <summary>
    /// 专用于下载出错时的信息
    /// </summary>
    /// <param name="subject">邮件标题</param>
    /// <param name="content">邮件内容</param>
    public void QueueDownloadError(string subject, string content)
    {
        this.recipient = "developer@support.example";
        // The attachment, tool category and system info from earlier calls remain set, but
        // SendMail's download-error branch does not use them.
        this.isDownloadError = true;
        this.downloadErrorSubject = subject;
        this.mailContent = content;
        Logger.Write(String.Format("feedback SendDownloadError CheckUrl,urlPath={0}", this.settingsUrl), LogLevel.All);
        this.DownloadSettings(this.settingsUrl);
    }

    /// <summary>
    /// 发送信息
    /// </summary>
    private void SendMail()
    {
        bool succeeded = true;
        if (!this.LogIn())
        {
            succeeded = false;
        }
        if (succeeded)
        {
 
            // The decoded userName also serves as the sender address.
            VanMail.SetAddress(this.userName, this.recipient);
            string subjectStr = "";
            if (isDownloadError)
            {
                subjectStr = downloadErrorSubject;
            }
            else
            {
                // Only ordinary feedback can carry an attachment, and only when a path was queued.
                if(!string.IsNullOrEmpty(this.attachmentPath))
                {
                    VanMail.RemoveAllAffix();
                    VanMail.AddAffixPath(this.attachmentPath);
                }
                // For example, systemInfo "Win|10", toolCategory 3 and Error give
                // "T#Win|10#3#client:error#Error from product".
                subjectStr = FeedbackMailer.BuildSubject(this.systemInfo, this.toolCategory, this.category);
            }
            VanMail.SetMail(subjectStr, this.mailContent);
            Logger.Write(String.Format("feedbakc SetMail subject ={0},content={1}", subjectStr, this.mailContent), LogLevel.All);
            int sendResult = VanMail.Send();
            if (sendResult < 0)
            {
                Logger.Write(String.Format("FeedBack send Fail! FailResean={0}", sendResult), LogLevel.All);
                succeeded = false;
            }
        }
        // Reached after both a failed login and a failed send, so the handlers get false in either
        // case.
        if (this.resultHandler != null)
        {
            this.resultHandler(succeeded);
        }
    }

    /// <summary>
    /// 生成标题
    /// </summary>
    /// <param name="systemInfo">操作系统信息（OS|Version）</param>
    /// <param name="toolCategory">工具类别</param>
    /// <param name="mailCategory">反馈种类</param>
    /// <returns>返回拼接好的标题</returns>
    private static string BuildSubject(string systemInfo, int toolCategory, FeedbackMailer.MailCategory mailCategory)
    {
        string categoryKey = string.Empty;
        string categoryTitle = string.Empty;
        // An enum value outside the three cases leaves both parts empty, giving a subject such as
        // "T#info#3##".
        switch (mailCategory)
        {
            case FeedbackMailer.MailCategory.Contact:
                categoryKey = FeedbackMailer.CategoryKeys[0];
                categoryTitle = FeedbackMailer.CategoryTitles[0];
                break;
            case FeedbackMailer.MailCategory.Error:
                categoryKey = FeedbackMailer.CategoryKeys[1];
                categoryTitle = FeedbackMailer.CategoryTitles[1];
                break;
            case FeedbackMailer.MailCategory.Tips:
                categoryKey = FeedbackMailer.CategoryKeys[2];
                categoryTitle = FeedbackMailer.CategoryTitles[2];
                break;
        }
        return string.Format("T#{0}#{1}#{2}#{3}",
                                          systemInfo, //操作系统
                                          toolCategory,     //工具类别 
                                          categoryKey,      //主题关键字
                                          categoryTitle);
    }

    private string Decode(string value, bool isBase64)
    {
        string decoded = string.Empty;
        if (isBase64)
        {
            // '*' is turned back into '+', and '=' padding is restored to a multiple of four
            // characters; a 10-character value gets 10 % 4 = 2, so two '=' are added.
            value = value.Replace("*", "+");
            int padding = value.Length % 4;
            if (padding != 0)
            {
                padding = 4 - padding;
                for(int i = 0; i < padding; ++i)
                {
                    value += "=";
                }
            }
            byte[] bytes = Convert.FromBase64String(value);
            // The decoded bytes are read with the system's default code page before the XOR step.
            value = Encoding.Default.GetString(bytes);
        }
        int length = value.Length;
        int keyLength = DecodeKey.Length;
        int offset = 0;
        var ascii = new ASCIIEncoding();
        // Each pass of the outer loop covers one key-length block. The inner break ends a final
        // partial block: a 13-character value with an 11-character key uses positions 0–10, then
        // 11–12.
        while (offset < length)
        {
            for (int j = 0; j < keyLength; j++)
            {
                if (offset + j >= length)
                {
                    break;
                }
                // ASCIIEncoding turns any character above 0x7F into '?', so only ASCII input is
                // XORed faithfully.
                byte valueByte = ascii.GetBytes(value.Substring(offset + j, 1))[0];
                byte keyByte = ascii.GetBytes(DecodeKey.Substring(j, 1))[0];
                decoded += (char)(valueByte ^ keyByte);
            }
            offset += keyLength;
        }
        return decoded;
    }

    public void DownloadSettings(string url)
    {
        Uri address = new Uri(url);
        // The settings response is read as UTF-8 text.
        webClient.Encoding = Encoding.GetEncoding("UTF-8");
        // Removing the handler before adding it keeps exactly one subscription, even though
        // DownloadSettings runs on every queue call.
        this.webClient.DownloadStringCompleted -= new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
        this.webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
        this.webClient.DownloadStringAsync(address);
    }

    private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
    {
        // The response is parsed only when the download finished without error and the client is
        // idle; otherwise the failure is logged and reported as false.
        if (e.Error == null && !webClient.IsBusy)
        {
            ParseSettings(e.Result);
        }
        else
        {
            Logger.Write(String.Format("feedback webClient_DownloadStringCompleted Fail,e.Error={0},webClient.IsBusy={1}", e.Error, this.webClient.IsBusy), LogLevel.All);
            this.resultHandler?.Invoke(false);
        }
    }

    /// <summary>
    /// 返回smtp的信息protect--用于保护不显示的信息
    /// </summary>
    /// <param name="response">服务器返回的xml</param>
    private void ParseSettings(string response)
    {
      try
      {
        XmlDocument xmlDocument = new XmlDocument();
        // Removes one leading character when it is not '<', for example a byte-order mark before
        // the root element.
        response = Regex.Replace(response, "^[^<]", "");
        using (StringReader reader = new StringReader(response))
        {
          xmlDocument.Load(reader);
          this.ReadSettingNodes(xmlDocument.DocumentElement);
          reader.Close();
        }

        // SendMail runs inside the try, so an exception from parsing, decoding or the library
        // calls also ends in the catch and reports false.
        this.SendMail();
      }
      catch (Exception exceptionInfo)
      {
        Trace.WriteLine(String.Format("FeedBacToCBS OnDone Except {0} {1}", response, exceptionInfo.Message));
        this.resultHandler?.Invoke(false);
      }
    }
  
    /// <summary>
    /// Only the root's direct children are read. Unknown names are ignored, a repeated element
    /// overwrites the earlier one, and a missing element leaves its field with whatever value it
    /// held before.
    /// </summary>
    public void ReadSettingNodes(XmlNode rootNode)
    {
        foreach (XmlNode xmlNode in rootNode.ChildNodes)
        {

            switch (xmlNode.Name)
            {
                case "hostname":
                    hostName = xmlNode.InnerText;
                    break;
                case "username":
                    userName = xmlNode.InnerText;
                    break;
                case "password":
                    password = xmlNode.InnerText;//编码
                    break;
                case "port":
                    this.port = xmlNode.InnerText;
                    break;
                default:
                    break;
            }
        }
    }
}
