using Xamarin.Forms.Xaml;

// Every XAML file of the library is compiled at build time, so XAML faults show in the build.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
