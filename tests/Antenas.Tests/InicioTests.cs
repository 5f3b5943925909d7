/*
 * Checks startup routing and the intro. A new folder opens IntroPage with its view model; after
 * IntroShown and a dark theme are saved there, a second host on the same folder opens MainPage
 * inside MasterPage with the dark theme. The intro carousel wraps at both ends, and Finish saves
 * the flag and swaps the window's page for MasterPage with a NavigationPage around MainPage.
 */
using Antenas.Forms.ViewModels;
using Antenas.Forms.Views;

namespace Antenas.Tests;

public class InicioTests
{
    [Fact]
    public async Task PrimerInicioMuestraIntroYElSiguienteElMapaConElTemaGuardado()
    {
        var dir = Entorno.NuevaCarpeta();
        // The first host is disposed before the second starts on the same folder, so the second
        // reads the preferences the first saved.
        using (var host = Entorno.Iniciar(dir))
        {
            Assert.IsType<IntroPageViewModel>(Assert.IsType<IntroPage>(host.CurrentPage).BindingContext);
            Assert.Contains(host.Lines, l => l.Contains("IntroPage"));
            await host.RunAsync(() =>
            {
                Preferences.Set("IntroShown", true);
                Preferences.Set("UserAppTheme", "Dark");
            });
        }

        using var segundo = Entorno.Iniciar(dir);
        Assert.IsType<MainPage>(segundo.CurrentPage);
        Assert.IsType<MasterPage>(segundo.Window.Page);
        Assert.Equal(AppTheme.Dark, ((Application)segundo.Window.Parent).UserAppTheme);
    }

    [Fact]
    public async Task IntroAvanzaEnCirculoYAlTerminarAbreElMapa()
    {
        using var host = Entorno.Iniciar();
        var vm = (IntroPageViewModel)host.CurrentPage.BindingContext;

        await host.RunAsync(() =>
        {
            Assert.False(vm.LastSlide);
            // From the first slide, going back wraps to the last one, and going forward from there
            // wraps to the first.
            vm.PaginaAnteriorCommand.Execute(null);
            Assert.Equal(vm.Items.Count - 1, vm.Position);
            Assert.Same(vm.Items[^1], vm.CurrentItem);
            Assert.True(vm.LastSlide);
            vm.PaginaSiguienteCommand.Execute(null);
            Assert.Equal(0, vm.Position);
            Assert.False(vm.LastSlide);
            vm.CurrentItem = vm.Items[1];
            Assert.Equal(1, vm.Position);
        });

        await host.RunAsync(() => vm.FinishCommand.ExecuteAsync(null));

        Assert.True(await host.RunAsync(() => Preferences.Get("IntroShown", false)));
        var master = Assert.IsType<MasterPage>(host.Window.Page);
        Assert.IsType<MasterPageViewModel>(master.BindingContext);
        var main = Assert.IsType<MainPage>(Assert.IsType<NavigationPage>(master.Detail).CurrentPage);
        Assert.IsType<MainPageViewModel>(main.BindingContext);
    }
}
