/*
 * Turns calls into ToastNotification objects and hands each one to OnShow subscribers, while Close
 * only forwards an id through OnClose. No list of toasts is kept, so display, timing and removal
 * rest with the subscribers, and with no subscriber a toast goes nowhere. The Success, Error,
 * Warning and Info helpers fill in a default title, color and icon and then call Show.
 */
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;

namespace RalvoVio.UI.Services;

/// <summary>
/// Service to display toast notifications.
/// </summary>
public class ToastService
{
    public event Action<ToastNotification>? OnShow;
    public event Action<Guid>? OnClose;

    /// <summary>
    /// Each call gets a fresh Guid, so identical messages still produce separate toasts. Timestamp
    /// uses local time.
    /// </summary>
    public void Show(string message, string? title = null, Color color = Color.Default, IconName? icon = null, int duration = 5000, bool showCloseButton = true)
    {
        var toast = new ToastNotification
        {
            Id = Guid.NewGuid(),
            Title = title,
            Message = message,
            Color = color,
            Icon = icon,
            Duration = duration,
            ShowCloseButton = showCloseButton,
            Timestamp = DateTime.Now
        };

        OnShow?.Invoke(toast);
    }

    public void Success(string message, string? title = null, int duration = 5000)
    {
        Show(message, title ?? "Success", Enums.Color.Success, IconName.CheckCircle, duration);
    }

    public void Error(string message, string? title = null, int duration = 5000)
    {
        Show(message, title ?? "Error", Enums.Color.Danger, IconName.XCircle, duration);
    }

    /// <summary>
    /// Shows only one of the two messages, chosen by isSuccess. For example, false shows
    /// errorMessage titled with titleError, or "Error" when that is null.
    /// </summary>
    public void SuccessOrError(bool isSuccess, string successMessage, string errorMessage, string? titleSucces = null, string? titleError = null, int duration = 5000)
    {
        if (isSuccess)
            Success(successMessage, titleSucces, duration);
        else
            Error(errorMessage, titleError, duration);
    }

    public void Warning(string message, string? title = null, int duration = 5000)
    {
        Show(message, title ?? "Warning", Enums.Color.Warning, IconName.AlertCircle, duration);
    }

    public void Info(string message, string? title = null, int duration = 5000)
    {
        Show(message, title ?? "Info", Enums.Color.Info, IconName.InfoCircle, duration);
    }

    /// <summary>
    /// The id is not checked, since nothing is stored here.
    /// </summary>
    public void Close(Guid id)
    {
        OnClose?.Invoke(id);
    }
}

public class ToastNotification
{
    public Guid Id { get; set; }
    public string? Title { get; set; }
    public required string Message { get; set; }
    public IconName? Icon { get; set; }
    public Color Color { get; set; }
    public int Duration { get; set; }
    public bool ShowCloseButton { get; set; }
    public DateTime Timestamp { get; set; }
}
