/*
 * Lists fixed portrait resolutions (width below height), twelve in all and ordered by height, then
 * width, with only width and height set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Objects.Classes {
	public static class ScreenResolutions {
		public static List<Resolution> Resolutions
		{
			get
			{
				// A new list is built on each get, so a caller may change it without affecting
				// others, but each access allocates again.
				List<Resolution> myResolutions = new();

				myResolutions.Add(new Resolution { width = 720, height = 1280 });
				myResolutions.Add(new Resolution { width = 768, height = 1280 });
				myResolutions.Add(new Resolution { width = 800, height = 1280 });
				myResolutions.Add(new Resolution { width = 768, height = 1360 });
				myResolutions.Add(new Resolution { width = 768, height = 1366 });
				myResolutions.Add(new Resolution { width = 900, height = 1600 });
				myResolutions.Add(new Resolution { width = 1050, height = 1680 });
				myResolutions.Add(new Resolution { width = 1080, height = 1920 }); myResolutions.Add(new Resolution { width = 1200, height = 1920 });
				myResolutions.Add(new Resolution { width = 1440, height = 2560 }); myResolutions.Add(new Resolution { width = 1600, height = 2560 });
				myResolutions.Add(new Resolution { width = 2160, height = 3840 });

				return myResolutions;
			}
		}
	}
}
