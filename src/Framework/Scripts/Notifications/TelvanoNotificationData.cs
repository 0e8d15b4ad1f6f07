using System;

// A local notification to schedule; Id is the device's id for it once scheduled.
public class TelvanoNotificationData
{
    public string Text;
    public string Title;
    public string Icon;
    public DateTime When;
    public int? Id;

    public TelvanoNotificationData(string text, string title, string icon, DateTime when)
    {
        Text = text;
        Title = title;
        Icon = icon;
        When = when;
    }
}
