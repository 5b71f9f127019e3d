/*
 * Fills the "more games" buttons from PromoService's game list once every game picture has loaded.
 * Show fills the buttons on kernel load if the pictures are already there, and also whenever a
 * PromoLoadedEvent arrives.
 */
using System.Linq;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Components
{
    /// <summary>
    /// Панель "другие игры" главного меню: по кнопке на каждую игру ленты PromoService, когда картинки загружены.
    /// </summary>
    public class UIMoreGamesPanel : uFrameComponent
    {
        public UIGameLinkButton[] buttons;

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            // All is true for an empty list, so an empty promo list still calls Show, which then
            // has nothing to fill.
            if (PromoService.instance != null && PromoService.instance.gameDefinitions != null && PromoService.instance.gameDefinitions.All(x => x.loadedTexture != null))
            {
                Show();
            }

            // If the pictures were already loaded, a later event runs Show again, and it writes
            // the same links and textures a second time.
            this.OnEvent<PromoLoadedEvent>().Subscribe(x => Show());
        }

        private void Show()
        {
            var games = PromoService.instance.gameDefinitions;
            // The loop stops at the shorter array: with 4 buttons and 3 games, button 3 is left
            // untouched.
            for (int i = 0; i < buttons.Length && i < games.Length; i++)
            {
                buttons[i].url = games[i].link;
                buttons[i].SetupTexture(games[i].loadedTexture);
                buttons[i].gameObject.SetActive(true);
            }
        }
    }
}
