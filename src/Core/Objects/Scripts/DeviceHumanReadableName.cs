/*
 * Turns the platform's raw device model string into a display name. Strings containing "Mac" are
 * matched by prefix against known Mac families. All other strings are looked up exactly in a fixed
 * table of Apple TV, iPad, iPod and iPhone identifiers, and a miss is reported as "Unknown".
 */
using System.Collections.Generic;
using Sirenix.Utilities;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public static class DeviceHumanReadableName
    {
        /// <summary>
        /// Keys are exact, case-sensitive model identifiers, and several share one name: both
        /// "iPhone10,3" and "iPhone10,6" give "iPhone X". Any identifier absent here falls through
        /// to "Unknown".
        /// </summary>
        private static readonly Dictionary<string, string> _iDeviceNameMapping = new Dictionary<string, string>()
        {
            { "Unknown", "Unknown"},
            { "n/a", "Unknown"},
            { "AppleTV5,3", "Apple TV" },
            { "AppleTV6,2", "Apple TV 4K" },
            { "iPad5,3", "iPad Air 2" },
            { "iPad5,4", "iPad Air 2"},
            { "iPad6,7", "iPad Pro" },
            { "iPad6,8", "iPad Pro" },
            { "iPad6,3", "iPad Pro" },
            { "iPad6,4", "iPad Pro" },
            { "iPad6,11", "iPad" },
            { "iPad6,12", "iPad" },
            { "iPad7,1", "iPad Pro" },
            { "iPad7,2", "iPad Pro" },
            { "iPad7,3", "iPad Pro" },
            { "iPad7,4", "iPad Pro" },
            { "iPad7,5", "iPad Pro" },
            { "iPad7,6", "iPad Pro" },
            { "iPad8,1", "iPad Pro" },
            { "iPad8,2", "iPad Pro" },
            { "iPad8,3", "iPad Pro" },
            { "iPad8,4", "iPad Pro" },
            { "iPad8,5", "iPad Pro" },
            { "iPad8,6", "iPad Pro" },
            { "iPad8,7", "iPad Pro" },
            { "iPad8,8", "iPad Pro" },
            { "iPad11,3", "iPad Air" },
            { "iPad5,1", "iPad Mini 4" },
            { "iPad5,2", "iPad Mini 4" },
            { "iPad11,1", "iPad Mini" },
            { "iPad11,2", "iPad Mini" },
            { "iPod9,1", "iPod Touch" },
            { "iPhone8,1", "iPhone 6s" },
            { "iPhone8,2", "iPhone 6s Plus" },
            { "iPhone8,4", "iPhone SE" },
            { "iPhone9,1", "iPhone 7" },
            { "iPhone9,3", "iPhone 7" },
            { "iPhone9,2", "iPhone 7 Plus" },
            { "iPhone9,4", "iPhone 7 Plus" },
            { "iPhone10,1", "iPhone 8" },
            { "iPhone10,4", "iPhone 8" },
            { "iPhone10,2", "iPhone 8 Plus" },
            { "iPhone10,5", "iPhone 8 Plus" },
            { "iPhone10,3", "iPhone X" },
            { "iPhone10,6", "iPhone X" },
            { "iPhone11,8", "iPhone XR" },
            { "iPhone11,2", "iPhone XS" },
            { "iPhone11,6", "iPhone XS Max" },
            { "iPhone11,4", "iPhone XS Max" },
        };

        public static string GetName()
        {
            string retVal = "";
            string platformName = SystemInfo.deviceModel;
            // Contains is case-sensitive, so "iMac..." and "MacBook..." strings both take this
            // branch. A Mac string matching none of the prefixes below leaves retVal as the empty
            // string.
            if (platformName.Contains("Mac"))
            {
                //different handling for Mac 
                switch (platformName)
                {
                    // Each case matches any value and only its guard decides, so order matters:
                    // "iMacPro" is tested before "iMac", and "MacBookPro" and "MacBookAir" before
                    // "MacBook". For example, "MacBookPro15,1" skips the first four guards and
                    // yields "MacBook Pro".
                    case var modelName when platformName.StartsWith("iMacPro"):
                        retVal = "iMac Pro";
                        break;
                    case var modelName when platformName.StartsWith("iMac"):
                        retVal = "iMac";
                        break;
                    case var modelName when platformName.StartsWith("MacPro"):
                        retVal = "Mac Pro";
                        break;
                    case var modelName when platformName.StartsWith("Macmini"):
                        retVal = "Mac mini";
                        break;
                    case var modelName when platformName.StartsWith("MacBookPro"):
                        retVal = "MacBook Pro";
                        break;
                    case var modelName when platformName.StartsWith("MacBookAir"):
                        retVal = "MacBook Air";
                        break;
                    case var modelName when platformName.StartsWith("MacBook"):
                        retVal = "MacBook";
                        break;
                }
            }
            else
            {
                // TryGetValue sets retVal to null on a miss, and the whitespace check below turns
                // that into "Unknown". For example, "iPhone10,3" gives "iPhone X" while
                // "iPhone12,1" gives "Unknown".
                _iDeviceNameMapping.TryGetValue(platformName, out retVal);
                if (retVal.IsNullOrWhitespace())
                {
                    retVal = "Unknown";
                }
            }

            return retVal;
        }
    }
}
