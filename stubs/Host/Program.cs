// Stand-in for the phone: starts the app and shows, in this terminal, what its screen would show. Each
// line of input is a touch: tap N, type N TEXT, pick N ITEM, switch N, back, network on|off, or a button of
// the alert shown. The screen is printed again whenever it changes.
using System;
using TorsaNor.Host;

var phone = Phone.Start();
Xamarin.Essentials.Browser.Opened += uri => Console.WriteLine($"-> the browser opens {uri}");
Xamarin.Essentials.Email.Composed += mail => Console.WriteLine(
    $"-> the mail app opens a message: {mail.Subject} | {mail.Body} | attached: {string.Join(", ", mail.Attachments.ConvertAll(a => a.FullPath))}");

var shown = phone.Launch(() => new TorsaNor.App()).ToString();
Console.WriteLine(shown);
phone.Loop.Idle += () =>
{
    // Whatever the app does on its own (an answer arriving, a timer) shows as soon as it settles.
    if (!phone.Loop.IsSettled(TimeSpan.Zero))
    {
        return;
    }
    var now = phone.Read().ToString();
    if (now != shown)
    {
        shown = now;
        Console.WriteLine(now);
    }
};

string line;
while ((line = Console.ReadLine()) != null)
{
    if (string.IsNullOrWhiteSpace(line))
    {
        continue;
    }
    try
    {
        phone.Settle();
        Console.WriteLine("> " + line);
        var now = phone.Do(line).ToString();
        if (now != shown)
        {
            shown = now;
            Console.WriteLine(now);
        }
    }
    catch (ArgumentException ex)
    {
        Console.WriteLine(ex.Message);
    }
}
phone.Settle();
