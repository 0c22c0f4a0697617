/*
 * Contract for handlers that act on an XML exceptions element and report success.
 */
using System.Xml.Linq;
using IntegraInstaller.InstallProc;
using System.Windows;
using ActionFileProcessor;
using System.Windows.Forms;

namespace IntegraInstaller
{
    interface ExceptionStrategy
    {
        bool Handle(XElement exceptions);
    }
}
