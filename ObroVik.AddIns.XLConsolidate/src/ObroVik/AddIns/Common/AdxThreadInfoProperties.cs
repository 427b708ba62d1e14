using System;
using System.Drawing;
using System.Reflection;
using System.Resources;

namespace ObroVik.AddIns.Common
{
    /// <summary>
    /// What the licence check needs to know of an add-in: the licensing component's class and the
    /// add-in's strings.
    /// </summary>
    public class AdxThreadInfoProperties
    {
        public Type CdwThreadClass { get; private set; }
        public ResourceManager StringsResource { get; private set; }
        /// <summary>True for an add-in sold as part of a collection; this one is sold alone.</summary>
        public bool IsCollection { get; }

        public void Init(Type cdwThreadClass, ResourceManager stringsResource, Image loadingGifResource, Assembly a, Icon productIcon, AblebitsAddinBuyNowUrlCode productCode)
        {
            CdwThreadClass = cdwThreadClass;
            StringsResource = stringsResource;
        }
    }
}
