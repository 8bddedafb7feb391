#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
#pragma warning disable CS0114 // Member hides inherited member; missing new keyword
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace Gartevik.MobileConsumer.Views
{
    public partial class ProAccountSettingsView : ContentPageBase
    {
        private sealed partial class ay
        {
            /// <summary>
            /// Builds one row of the member list: a two-column grid with an initials avatar on the
            /// left and a stack of name, e-mail and "invitation sent" note on the right. Each call
            /// returns a fresh grid with its own name scope, so rows share no element instances.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ReferenceExtension referenceExtension = new ReferenceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(referenceExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 343, 71);
                BindingExtension bindingExtension = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(bindingExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 343, 71);
                BindingExtension bindingExtension2 = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(bindingExtension2, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 343, 174);
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(tapGestureRecognizer, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 343, 50);
                StaticResourceExtension staticResourceExtension = new StaticResourceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(staticResourceExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 345, 61);
                BindingExtension bindingExtension3 = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(bindingExtension3, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 345, 61);
                BindingExtension bindingExtension4 = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(bindingExtension4, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 346, 61);
                Xamarin.CommunityToolkit.UI.Views.AvatarView avatarView = new Xamarin.CommunityToolkit.UI.Views.AvatarView();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(avatarView, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 345, 46);
                BindingExtension bindingExtension5 = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(bindingExtension5, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 354, 56);
                BindingExtension bindingExtension6 = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(bindingExtension6, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 354, 87);
                Label label = new Label();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(label, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 354, 50);
                BindingExtension bindingExtension7 = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(bindingExtension7, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 355, 56);
                Label label2 = new Label();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(label2, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 355, 50);
                TranslateExtension translateExtension = new TranslateExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(translateExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 356, 56);
                BindingExtension bindingExtension8 = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(bindingExtension8, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 356, 129);
                DynamicResourceExtension dynamicResourceExtension = new DynamicResourceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dynamicResourceExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 356, 164);
                Label label3 = new Label();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(label3, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 356, 50);
                StackLayout stackLayout = new StackLayout();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(stackLayout, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 353, 46);
                Grid grid = new Grid();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(grid, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 341, 42);
                NameScope nameScope = new NameScope();
                NameScope.SetNameScope(grid, nameScope);
                // Two columns: a fixed 40-unit column for the avatar (matching its Size of 40) and
                // a star column taking the rest of the row width for the text stack.
                grid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("40, *"));
                referenceExtension.Name = "proAccountSettingView";
                ReferenceExtension referenceSource = referenceExtension;
                XamlServiceProvider xamlServiceProvider = new XamlServiceProvider();
                XamlServiceProvider xamlServiceProvider2 = xamlServiceProvider;
                Type typeFromHandle = typeof(IProvideValueTarget);
                // The target chain handed to the markup extension is the element path from the
                // innermost node outward: the extension itself, the recognizer and the grid,
                // followed by every ancestor in parentValues. Index 0 must stay the innermost
                // object, because lookups walk the array in order.
                int num = parentValues.Count();
                object[] array = new object[num + 3];
                Array.Copy(parentValues, 0, array, 3, num);
                array[0] = bindingExtension;
                array[1] = tapGestureRecognizer;
                array[2] = grid;
                SimpleValueTargetProvider value = new SimpleValueTargetProvider(array, typeof(BindingExtension).GetRuntimeProperty("Source"), nameScope);
                object value2 = value;
                xamlServiceProvider2.Add(typeFromHandle, value);
                xamlServiceProvider.Add(typeof(IReferenceProvider), value2);
                XamlServiceProvider xamlServiceProvider3 = xamlServiceProvider;
                Type typeFromHandle2 = typeof(IXamlTypeResolver);
                XmlNamespaceResolver xmlNamespaceResolver = new XmlNamespaceResolver();
                xmlNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
                xmlNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                xmlNamespaceResolver.Add("base", "clr-namespace:Gartevik.Core.Base;assembly=Gartevik.Core");
                xmlNamespaceResolver.Add("extensions", "clr-namespace:Gartevik.Core.Extensions;assembly=Gartevik.Core");
                xmlNamespaceResolver.Add("converters", "clr-namespace:Gartevik.Controls.Converters;assembly=Gartevik.Controls");
                xmlNamespaceResolver.Add("xct", "http://xamarin.com/schemas/2020/toolkit");
                xmlNamespaceResolver.Add("controls", "clr-namespace:Gartevik.Controls;assembly=Gartevik.Controls");
                xmlNamespaceResolver.Add("vm", "clr-namespace:Gartevik.MobileConsumer.ViewModels");
                xamlServiceProvider3.Add(typeFromHandle2, new XamlTypeResolver(xmlNamespaceResolver, typeof(ay).GetTypeInfo().Assembly));
                xamlServiceProvider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(343, 71)));
                // Resolving the reference by name climbs the target chain built above until a
                // scope knows "proAccountSettingView". The row's own name scope does not, so the
                // page must have registered that name before a row is built, or the command source
                // cannot be resolved.
                object value3 = referenceSource.ProvideValue(xamlServiceProvider);
                bindingExtension.Source = value3;
                // The source is the page, not the row item, so the path reaches through the page's
                // BindingContext to get the member command. A row item's own binding context never
                // holds that command.
                bindingExtension.Path = "BindingContext.CommandMemberTapped";
                BindingBase value4 = ((IMarkupExtension<BindingBase>)bindingExtension).ProvideValue(null);
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, value4);
                // Path "." passes the whole row item as the command parameter, so the command
                // receives the member or invitee that was tapped rather than one of its fields.
                bindingExtension2.Path = ".";
                BindingBase value5 = ((IMarkupExtension<BindingBase>)bindingExtension2).ProvideValue(null);
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, value5);
                // The recognizer is on the grid, so a tap anywhere in the row, avatar or text,
                // runs the command.
                grid.GestureRecognizers.Add(tapGestureRecognizer);
                staticResourceExtension.Key = "TextToInitialConverter";
                StaticResourceExtension converterResource = staticResourceExtension;
                XamlServiceProvider xamlServiceProvider4 = new XamlServiceProvider();
                XamlServiceProvider xamlServiceProvider5 = xamlServiceProvider4;
                Type typeFromHandle3 = typeof(IProvideValueTarget);
                int num2 = parentValues.Count();
                object[] array2 = new object[num2 + 3];
                Array.Copy(parentValues, 0, array2, 3, num2);
                array2[0] = bindingExtension3;
                array2[1] = avatarView;
                array2[2] = grid;
                SimpleValueTargetProvider value6 = new SimpleValueTargetProvider(array2, typeof(BindingExtension).GetRuntimeProperty("Converter"), nameScope);
                object value7 = value6;
                xamlServiceProvider5.Add(typeFromHandle3, value6);
                xamlServiceProvider4.Add(typeof(IReferenceProvider), value7);
                XamlServiceProvider xamlServiceProvider6 = xamlServiceProvider4;
                Type typeFromHandle4 = typeof(IXamlTypeResolver);
                XmlNamespaceResolver xmlNamespaceResolver2 = new XmlNamespaceResolver();
                xmlNamespaceResolver2.Add("", "http://xamarin.com/schemas/2014/forms");
                xmlNamespaceResolver2.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                xmlNamespaceResolver2.Add("base", "clr-namespace:Gartevik.Core.Base;assembly=Gartevik.Core");
                xmlNamespaceResolver2.Add("extensions", "clr-namespace:Gartevik.Core.Extensions;assembly=Gartevik.Core");
                xmlNamespaceResolver2.Add("converters", "clr-namespace:Gartevik.Controls.Converters;assembly=Gartevik.Controls");
                xmlNamespaceResolver2.Add("xct", "http://xamarin.com/schemas/2020/toolkit");
                xmlNamespaceResolver2.Add("controls", "clr-namespace:Gartevik.Controls;assembly=Gartevik.Controls");
                xmlNamespaceResolver2.Add("vm", "clr-namespace:Gartevik.MobileConsumer.ViewModels");
                xamlServiceProvider6.Add(typeFromHandle4, new XamlTypeResolver(xmlNamespaceResolver2, typeof(ay).GetTypeInfo().Assembly));
                xamlServiceProvider4.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(345, 61)));
                // The converter is looked up by key through the resource chain starting at this
                // row. If no ancestor defines "TextToInitialConverter", the lookup throws while
                // the row is built, not later at binding time.
                object value8 = converterResource.ProvideValue(xamlServiceProvider4);
                bindingExtension3.Converter = (IValueConverter)value8;
                bindingExtension3.Path = "Consumer_Name";
                BindingBase value9 = ((IMarkupExtension<BindingBase>)bindingExtension3).ProvideValue(null);
                // The avatar text comes from the consumer name passed through the converter, so
                // the avatar shows initials derived from the name rather than the full name.
                avatarView.SetBinding(Xamarin.CommunityToolkit.UI.Views.AvatarView.TextProperty, value9);
                bindingExtension4.Path = "IsMember";
                BindingBase value10 = ((IMarkupExtension<BindingBase>)bindingExtension4).ProvideValue(null);
                // The avatar and the name label are both tied to IsMember, so an invitee row shows
                // only the e-mail and, through IsInvitation, the italic note. A row where both
                // flags are false shows only the e-mail.
                avatarView.SetBinding(VisualElement.IsVisibleProperty, value10);
                avatarView.SetValue(Xamarin.CommunityToolkit.UI.Views.AvatarView.SizeProperty, 40.0);
                avatarView.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                avatarView.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                grid.Children.Add(avatarView);
                stackLayout.SetValue(Grid.ColumnProperty, 1);
                stackLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                // Zero spacing keeps name, e-mail and note stacked tightly, so the three lines fit
                // beside the 40-unit avatar.
                stackLayout.SetValue(StackLayout.SpacingProperty, 0.0);
                bindingExtension5.Path = "Consumer_Name";
                BindingBase value11 = ((IMarkupExtension<BindingBase>)bindingExtension5).ProvideValue(null);
                label.SetBinding(Label.TextProperty, value11);
                bindingExtension6.Path = "IsMember";
                BindingBase value12 = ((IMarkupExtension<BindingBase>)bindingExtension6).ProvideValue(null);
                label.SetBinding(VisualElement.IsVisibleProperty, value12);
                stackLayout.Children.Add(label);
                bindingExtension7.Path = "Consumer_Email";
                BindingBase value13 = ((IMarkupExtension<BindingBase>)bindingExtension7).ProvideValue(null);
                label2.SetBinding(Label.TextProperty, value13);
                stackLayout.Children.Add(label2);
                translateExtension.Text = "LBL_InvitationSent";
                TranslateExtension translateSource = translateExtension;
                XamlServiceProvider xamlServiceProvider7 = new XamlServiceProvider();
                XamlServiceProvider xamlServiceProvider8 = xamlServiceProvider7;
                Type typeFromHandle5 = typeof(IProvideValueTarget);
                int num3 = parentValues.Count();
                object[] array3 = new object[num3 + 3];
                Array.Copy(parentValues, 0, array3, 3, num3);
                array3[0] = label3;
                array3[1] = stackLayout;
                array3[2] = grid;
                // Here the target property is Label.TextProperty itself, because the translated
                // text is assigned directly to the label rather than through a binding.
                SimpleValueTargetProvider value14 = new SimpleValueTargetProvider(array3, Label.TextProperty, nameScope);
                object value15 = value14;
                xamlServiceProvider8.Add(typeFromHandle5, value14);
                xamlServiceProvider7.Add(typeof(IReferenceProvider), value15);
                XamlServiceProvider xamlServiceProvider9 = xamlServiceProvider7;
                Type typeFromHandle6 = typeof(IXamlTypeResolver);
                XmlNamespaceResolver xmlNamespaceResolver3 = new XmlNamespaceResolver();
                xmlNamespaceResolver3.Add("", "http://xamarin.com/schemas/2014/forms");
                xmlNamespaceResolver3.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                xmlNamespaceResolver3.Add("base", "clr-namespace:Gartevik.Core.Base;assembly=Gartevik.Core");
                xmlNamespaceResolver3.Add("extensions", "clr-namespace:Gartevik.Core.Extensions;assembly=Gartevik.Core");
                xmlNamespaceResolver3.Add("converters", "clr-namespace:Gartevik.Controls.Converters;assembly=Gartevik.Controls");
                xmlNamespaceResolver3.Add("xct", "http://xamarin.com/schemas/2020/toolkit");
                xmlNamespaceResolver3.Add("controls", "clr-namespace:Gartevik.Controls;assembly=Gartevik.Controls");
                xmlNamespaceResolver3.Add("vm", "clr-namespace:Gartevik.MobileConsumer.ViewModels");
                xamlServiceProvider9.Add(typeFromHandle6, new XamlTypeResolver(xmlNamespaceResolver3, typeof(ay).GetTypeInfo().Assembly));
                xamlServiceProvider7.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(356, 56)));
                // The translation is resolved once, when the row is built, and stored as a plain
                // string. A change of language afterwards does not update rows that already exist.
                object value16 = translateSource.ProvideValue(xamlServiceProvider7);
                label3.Text = (string)value16;
                label3.SetValue(Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Italic"));
                bindingExtension8.Path = "IsInvitation";
                BindingBase value17 = ((IMarkupExtension<BindingBase>)bindingExtension8).ProvideValue(null);
                label3.SetBinding(VisualElement.IsVisibleProperty, value17);
                // The font size is a dynamic resource, unlike the static converter above: the
                // label keeps following "LittleSize", so replacing that resource at run time
                // resizes existing rows.
                dynamicResourceExtension.Key = "LittleSize";
                DynamicResourceExtension fontSizeResource = dynamicResourceExtension;
                XamlServiceProvider xamlServiceProvider10 = new XamlServiceProvider();
                XamlServiceProvider xamlServiceProvider11 = xamlServiceProvider10;
                Type typeFromHandle7 = typeof(IProvideValueTarget);
                int num4 = parentValues.Count();
                object[] array4 = new object[num4 + 3];
                Array.Copy(parentValues, 0, array4, 3, num4);
                array4[0] = label3;
                array4[1] = stackLayout;
                array4[2] = grid;
                SimpleValueTargetProvider value18 = new SimpleValueTargetProvider(array4, Label.FontSizeProperty, nameScope);
                object value19 = value18;
                xamlServiceProvider11.Add(typeFromHandle7, value18);
                xamlServiceProvider10.Add(typeof(IReferenceProvider), value19);
                XamlServiceProvider xamlServiceProvider12 = xamlServiceProvider10;
                Type typeFromHandle8 = typeof(IXamlTypeResolver);
                XmlNamespaceResolver xmlNamespaceResolver4 = new XmlNamespaceResolver();
                xmlNamespaceResolver4.Add("", "http://xamarin.com/schemas/2014/forms");
                xmlNamespaceResolver4.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                xmlNamespaceResolver4.Add("base", "clr-namespace:Gartevik.Core.Base;assembly=Gartevik.Core");
                xmlNamespaceResolver4.Add("extensions", "clr-namespace:Gartevik.Core.Extensions;assembly=Gartevik.Core");
                xmlNamespaceResolver4.Add("converters", "clr-namespace:Gartevik.Controls.Converters;assembly=Gartevik.Controls");
                xmlNamespaceResolver4.Add("xct", "http://xamarin.com/schemas/2020/toolkit");
                xmlNamespaceResolver4.Add("controls", "clr-namespace:Gartevik.Controls;assembly=Gartevik.Controls");
                xmlNamespaceResolver4.Add("vm", "clr-namespace:Gartevik.MobileConsumer.ViewModels");
                xamlServiceProvider12.Add(typeFromHandle8, new XamlTypeResolver(xmlNamespaceResolver4, typeof(ay).GetTypeInfo().Assembly));
                xamlServiceProvider10.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(356, 164)));
                // A dynamic resource extension yields only the key, and the label is then
                // subscribed to it. No size is read here, so a missing key does not throw at this
                // point.
                Xamarin.Forms.Internals.DynamicResource value20 = ((IMarkupExtension<Xamarin.Forms.Internals.DynamicResource>)fontSizeResource).ProvideValue(xamlServiceProvider10);
                ((IDynamicResourceHandler)label3).SetDynamicResource(Label.FontSizeProperty, value20.Key);
                // Children are added in display order; the stack shows name, e-mail, then the
                // invitation note from top to bottom, so changing the order of the Add calls
                // reorders the lines.
                stackLayout.Children.Add(label3);
                // The text stack goes in column 1 via the Grid.Column value set earlier, while the
                // avatar stays in the default column 0.
                grid.Children.Add(stackLayout);
                return grid;
            }
        }
    }
}
