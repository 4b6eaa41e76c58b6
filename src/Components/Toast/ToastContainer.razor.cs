/*
 * Renders the toast stack: one container div styled by ComputedClass that holds a Toast component
 * for each entry in Notifications, in list order. Title, message, color, close button, icon and
 * duration come from each notification, while size, icon and progress visibility, rounding, shadow
 * and extra class are container parameters shared by every toast. Closing a toast calls
 * RemoveNotification with that toast's id.
 */
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;
using RalvoVio.UI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RalvoVio.UI.Components.Toast;

  public class ToastContainer : ToastContainerBase
  {
      protected override void BuildRenderTree(RenderTreeBuilder __builder)
      {
          __builder.OpenElement(0, "div");
          __builder.AddAttribute(1, "class", ComputedClass);
          foreach (var notification in Notifications)
          {
              // Keyed by id, so removing a toast never hands its component state (visibility,
              // timers) to another card.
              __builder.OpenComponent<Toast>(2);
              __builder.SetKey(notification.Id);
              __builder.AddComponentParameter(3, "Title", notification.Title);
              __builder.AddComponentParameter(4, "Message", notification.Message);
              __builder.AddComponentParameter(5, "Color", notification.Color);
              __builder.AddComponentParameter(6, "Size", Size);
              __builder.AddComponentParameter(7, "ShowCloseButton", notification.ShowCloseButton);
              __builder.AddComponentParameter(8, "ShowIcon", ShowIcons);
              __builder.AddComponentParameter(9, "IconName", notification.Icon);
              __builder.AddComponentParameter(10, "ShowProgressBar", ShowProgressBar);
              __builder.AddComponentParameter(11, "Duration", notification.Duration);
              __builder.AddComponentParameter(12, "Rounded", Rounded);
              __builder.AddComponentParameter(13, "Shadow", Shadow);
              // Each foreach iteration has its own notification variable, so every callback
              // removes the toast it was created for.
              __builder.AddComponentParameter(14, "OnClose", EventCallback.Factory.Create(this, () => RemoveNotification(notification.Id)));
              __builder.AddComponentParameter(15, "Class", ToastClass);
              __builder.CloseComponent();
          }
          __builder.CloseElement();
      }
  }
