/*
 * Turns the server's time, Unix seconds, into the device's local date and time.
 */
using System;

public class CalendarHelper {
    public static DateTime GetLocalDateTime(long ts) {
        return DateTimeOffset.FromUnixTimeSeconds(ts).LocalDateTime;
    }
}
