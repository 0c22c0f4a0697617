/*
 * Fallback handler that prints the first Name of an unrecognised XML entry and returns true.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace IntegraInstaller
{
    class NullHandler : ExceptionStrategy
    {
        public bool Handle(XElement exceptions)
        {
            Console.WriteLine("Unknown exception: \"" + exceptions.Descendants("Name").First().Value.ToString() + "\" in XML file");
            return true;
        }
    }
}
