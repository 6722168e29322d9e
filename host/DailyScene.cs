/*
 * The example's stand-in for the "Daily" scene file: the calendar's script with its month and
 * message texts, a button for each day of a month (Day1 ... Day31) and a close button.
 */
using UnityEngine;
using UnityEngine.UI;
using static Parts;

public static class DailyScene
{
    public static void Build()
    {
        GameObject canvas = Node("DailyCanvas", null, typeof(RectTransform), typeof(Image));
        canvas.transform.position = new Vector3(Screen.width / 2, Screen.height / 2);
        DailyCalendar calendar = Add<DailyCalendar>(canvas);
        Label("Title", canvas.transform, 0, 800, "daily_challenge");
        calendar.monthText = Value("MonthText", canvas.transform, 0, 700);
        calendar.messageText = Value("MessageText", canvas.transform, 0, -600);
        calendar.daySprite = Art("day");
        calendar.solvedSprite = Art("day_solved");
        calendar.lockedSprite = Art("day_locked");
        Transform days = Ui("Days", canvas.transform, 0, 0).transform;
        calendar.dayButtons = new Button[31];
        for (int i = 0; i < 31; i++)
        {
            calendar.dayButtons[i] = Button("Day" + (i + 1), days, -450 + 150 * (i % 7), 450 - 150 * (i / 7), null, null, "day");
            Value("Label", calendar.dayButtons[i].transform, 0, 0);
        }
        Button("CloseButton", canvas.transform, 450, 800, calendar.OnCloseClick, "close");
    }
}
