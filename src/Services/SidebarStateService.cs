/*
 * Holds one open or closed flag for the sidebar and raises OnStateChanged when it changes. The
 * flag starts open, and screen size sets it only on the first InitializeForScreenSize call.
 */
namespace RalvoVio.UI.Services;

/// <summary>
/// Service to manage the state of the Blazor Sidebar component.
/// </summary>
public class SidebarStateService
{
    private bool _isOpen = true;
    private bool _initialized;

    public event Action? OnStateChanged;
    
    public bool IsOpen
    {
        get => _isOpen;
        set
        {
            if (_isOpen != value)
            {
                _isOpen = value;
                NotifyStateChanged();
            }
        }
    }
    
    /// <summary>
    /// Runs once: mobile gives closed and anything else open. It notifies even when the value is
    /// unchanged, and every later call is ignored.
    /// </summary>
    public void InitializeForScreenSize(bool isMobile)
    {
        if (!_initialized)
        {
            _isOpen = !isMobile;
            _initialized = true;
            NotifyStateChanged();
        }
    }

    public void Toggle()
    {
        IsOpen = !IsOpen;
    }
    
    private void NotifyStateChanged() => OnStateChanged?.Invoke();
}
