using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Components
{
    /// <summary>
    /// Комикс: по кнопке отмечает в профиле, что он просмотрен, и открывает карту.
    /// </summary>
    public class ComicsController : MonoBehaviour
    {
        public int comicsNum;

        public void Next()
        {
            var manager = UserProfileManager.GetInstance();
            manager.GetCurrentProfile().storage[string.Format("comics{0}_open", comicsNum)] = true;
            manager.Save();
            PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene());
        }
    }
}
