// Stand-in for Xamarin.Essentials' Browser and Email: what a phone would open in its browser or mail
// app is handed to the host, which shows it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        /// <summary>Raised with each address the app opens.</summary>
        public static event Action<Uri> Opened;

        public static Task OpenAsync(string url, BrowserLaunchMode mode) => OpenAsync(new Uri(url), mode);

        public static Task OpenAsync(Uri url, BrowserLaunchMode mode)
        {
            Opened?.Invoke(url);
            return Task.CompletedTask;
        }
    }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        /// <summary>Raised with each message the app hands to the mail app.</summary>
        public static event Action<EmailMessage> Composed;

        public static Task ComposeAsync(EmailMessage message)
        {
            Composed?.Invoke(message);
            return Task.CompletedTask;
        }
    }
}
