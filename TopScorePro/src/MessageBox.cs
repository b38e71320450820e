/*
 * Shows modal AppKit alerts with a message, an optional title and, in the third form, a pair of
 * buttons chosen by name. Each call blocks until the user dismisses the alert and then disposes
 * it.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace TopScorePro
{
    public static class MessageBox
    {
        public static void Show(string sMessage)
        {
            NSAlert myAlert = new NSAlert();
            myAlert.InformativeText = sMessage;
            myAlert.RunModal();
            myAlert.Dispose ();
            myAlert = null;
        }

        public static void Show(string sMessage, string sTitle)
        {
            NSAlert myAlert = new NSAlert();
            myAlert.InformativeText = sMessage;
            myAlert.MessageText = sTitle;
            myAlert.RunModal();
            myAlert.Dispose ();
            myAlert = null;
        }

        /// <summary>
        /// "YesNo" and "OkCancel" add those two buttons. Any other value adds none, so AppKit shows
        /// its single default button, which also returns true when pressed.
        /// </summary>
        public static bool Show(string sMessage, string sTitle, string sType)
        {
            bool bResult = false;
            NSAlert myAlert = new NSAlert();
            myAlert.InformativeText = sMessage;
            myAlert.MessageText = sTitle;

            if (sType == "YesNo")
            {
                myAlert.AddButton("Yes");
                myAlert.AddButton("No");
            }
            else if (sType == "OkCancel")
            {
                myAlert.AddButton("Ok");
                myAlert.AddButton("Cancel");
            }

            // AppKit returns 1000 for the first button on the alert, so pressing No or Cancel, the
            // second button, gives false.
            if (myAlert.RunModal() == 1000)
            {
                //Yes or Ok is pressed
                bResult = true;
            }

            myAlert.Dispose ();
            myAlert = null;

            return bResult;
        }
    }
}
