/*
 * Asks the user to confirm through a Cancel/OK alert, or runs confirmAction at once when
 * confirmation is not required. One shared static instance is the alert's delegate and holds the
 * pending callbacks until a button is pressed.
 */
using System;

public class ConfirmDestructiveActionHelper : NSObject, UIAlertViewDelegate
{
    static ConfirmDestructiveActionHelper instance = new ConfirmDestructiveActionHelper();

    System.Action action;
	System.Action cancelAction;

    // UIAlertView calls this when the user presses a button
    public void alertView(UIAlertView alertView, int buttonIndex)
    {
		// Cancel is added before OK, so index 1 is OK; any other index runs cancelAction if one
		// was given.
		if (buttonIndex == 1 && action != null)
        {
            action();
        }
        else if (cancelAction != null)
        {
            cancelAction();
        }

        // Cleared so a later press cannot rerun these callbacks.
        action = null;
		cancelAction = null;
    }
	
	public static void confirmDestructiveAction(String title, String message, System.Action confirmAction, System.Action cancelAction=null, bool requiresConfirmation=true)
    {
        // Only show the confirmation alert when required
        if (!requiresConfirmation)
        {
            confirmAction();
            return;
        }

        instance.action = confirmAction;
		instance.cancelAction = cancelAction;

        UIAlertView alertView = (UIAlertView)new UIAlertView().init();
        alertView.setTitle(title);
        alertView.setMessage(message);
        alertView.setDelegate(instance);

        alertView.addButtonWithTitle(NSLocalizedString("Cancel", ""));
        alertView.addButtonWithTitle(NSLocalizedString("OK", ""));
		
		alertView.show();
    }
}
