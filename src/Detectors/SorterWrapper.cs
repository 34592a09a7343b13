/*
 * Declares the managed entry points into the native MagicDetect.dll sorter and adds
 * string-returning helpers over its buffer-filling calls. Each helper allocates a 300-character
 * StringBuilder, lets the native function write UTF-16 text into it (CharSet.Unicode with LPWStr
 * marshalling), and returns the result as a string. GetFileInfo is the detection call
 * MagicDetector uses; the other functions look up descriptions, category names, icon names and
 * graphics membership by numeric ID.
 */
using Model.Data.Sorter;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Detectors
{
    public class SorterWrapper
    {
        [DllImport("MagicDetect.dll")]
        public static extern int Initialize();
        [DllImport("MagicDetect.dll")]
        public static extern int Deinitialize();

        [DllImport("MagicDetect.dll", CharSet = CharSet.Unicode)]
        public static extern void GetDescriptionByID(int id, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder description);
        public static string GetFileDescription(int id)
        {
            StringBuilder description = new StringBuilder(300);
            GetDescriptionByID(id, description);
            return description.ToString();
        }

        [DllImport("MagicDetect.dll", CharSet = CharSet.Unicode)]
        public static extern int GetCategoryCount();

        [DllImport("MagicDetect.dll", CharSet = CharSet.Unicode)]
        public static extern void GetCategoryName(int catId, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder name);
        /// <summary>
        /// This overload casts the CategoryType to int and forwards it to the native
        /// GetCategoryName.
        /// </summary>
        public static string GetCategoryName(CategoryType catId)
        {
            StringBuilder name = new StringBuilder(300);
            GetCategoryName((int)catId, name);
            return name.ToString();
        }

        [DllImport("MagicDetect.dll", CharSet = CharSet.Unicode)]
        public static extern bool IsGraphicsCategory(int catId);

        [DllImport("MagicDetect.dll", CharSet = CharSet.Unicode)]
        public static extern void GetIconName(int detectId, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder iconName);
        public static string GetIconName(int detectId)
        {
            StringBuilder iconName = new StringBuilder(300);
            GetIconName(detectId, iconName);
            return iconName.ToString();
        }

        /// <summary>
        /// The native side fills listOfIDs with category codes; MagicDetector passes a ten-element
        /// array and keeps the returned int as the detect ID in each result.
        /// </summary>
        [DllImport("MagicDetect.dll")]
        public static extern int GetFileInfo(IntPtr stream, CategoryType[] listOfIDs);
    }
}
