/// <summary>
/// Ids of the local notifications, one for each reward day.
/// </summary>
public enum ELocalNotification
{
    Day2 = 2,
    Day7 = 7,
    Day20 = 20,
    Day30 = 30,
    Day45 = 45
}
