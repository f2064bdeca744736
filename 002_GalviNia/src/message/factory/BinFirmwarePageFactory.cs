/*
 * Resolves a firmware page id, 2 or 34, to the class for that page. getClass reads a table that is
 * built once into a static field and shared by every instance.
 */
using System;
using GalviNia.encode.annotation;
using GalviNia.message.bin;
using GalviNia.utility;

namespace GalviNia.message.factory
{
    public class BinFirmwarePageFactory : IClassFactory
    {
        // page id -> message name   
        private static HashMap<int?, Type> newPages()
        {

            HashMap<int?, Type> messages = new HashMap<int?, Type>();
            messages[2] = typeof(BinFirmwareDataPage);
            messages[34] = typeof(BinFirmwareBlankPage);
            return messages;
        }

        public Type getClass(object key) { return PAGES[(int?)key]; }

        // {pageID, class}
        private static readonly HashMap<int?, Type> PAGES = newPages();

    }
}
