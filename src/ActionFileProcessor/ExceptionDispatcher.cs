/*
 * Turns one step element of the install data file into a strategy object, chosen by the text of
 * its first Name element, and runs it. Any exception along the way, from a missing Name to a
 * failure inside the strategy, is logged and reported as false so that the caller stops.
 */
using IntegraInstaller;
using IntegraInstaller.Exceptions;
using System;
using System.Linq;
using System.Xml.Linq;

namespace ActionFileProcessor
{
    static class ExceptionDispatcher
    {
        public static ExceptionStrategy GetStrategy(string name)
        {
            switch (name)
            {
                case "SetUpdater":
                    return new SetUpdater();
                case "UnpackCAB":
                    return new UnpackCAB();
                case "InstallSqlExpr2014":
                    return new InstallSqlExpr2014();
                case "ChangeConnString":
                    return new ChangeConnString();
                case "ShortcutDelete":
                    return new ShortcutDeleteStrategy();
                case "shortcut":
                case "shortcut_desktop":
                case "shortcut_startmenu":
                    // All three shortcut names share one strategy, which is handed the matched
                    // name so it can tell them apart.
                    return new ShortcutStrategy(name);
                default:
                    // The switch compares exactly, so an unknown or differently cased name such as
                    // "Shortcut" gets NullHandler rather than an exception.
                    return new NullHandler();
            }
        }

        // runs one <Exception> element of the install data file; false when the install must stop
        public static bool Handle(XElement exception)
        {
            try
            {
                // Descendants searches the whole step, not only its direct children; First throws
                // when there is no Name, and the catch turns that into false.
                return GetStrategy(exception.Descendants("Name").First().Value).Handle(exception);
            }
            catch (Exception e)
            {
                ExceptionLogging.SendErrorToText(e);
                return false;
            }
        }
    }
}
