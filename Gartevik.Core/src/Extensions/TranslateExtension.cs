/*
 * XAML markup extension that returns the resource string keyed by Text from the assembly's
 * AppResources, using the device culture on iOS and Android. A null Text gives an empty string,
 * and a missing key gives the key plus _NotProvided.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Gartevik.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.Core.Extensions
{
    [ContentProperty("Text")]
	public class TranslateExtension : IMarkupExtension
	{		
		/// <summary>
		/// Left null off iOS and Android, in which case ResourceManager falls back to the current
		/// UI culture.
		/// </summary>
		readonly CultureInfo ci;
		public const string TranslationResourceId = "Gartevik.Core.Resources.AppResources";

		public string Text { get; set; }

		public TranslateExtension()
		{
			if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
			{
				ci = DependencyService.Get<ILocalizeCulture>().GetCurrentCultureInfo();
			}
		}

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			if (Text == null)
			{
				return String.Empty;
			}

			string translation = ResMgr.Value.GetString(Text, ci);
            if (translation == null)
            {
                translation = Text + "_NotProvided"; // returns a not provided message to debug the missing source
            }
			return translation;
		}

		static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(TranslationResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));
	}
}
