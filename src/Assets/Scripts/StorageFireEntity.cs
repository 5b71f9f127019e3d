/*
 * On task finish, disables the 2D collider and stops emission on every listed effect. It
 * deactivates the object 3 s later, letting emitted particles play out.
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    public class StorageFireEntity : ResourceMapEntity
    {
        public FXEntity[] fxArray;
        public override void OnTaskFinished()
        {
            base.OnTaskFinished();
            GetComponent<Collider2D>().enabled = false;
            StartCoroutine(Deactivate());
        }

        public IEnumerator Deactivate()
        {
            for (int i = 0; i < fxArray.Length; i++)
            {
                fxArray[i].StopEmission();
            }
            // The object stays active for 3 s after emission stops, then is hidden.
            yield return new WaitForSeconds(3f);
            gameObject.SetActive(false);
        }
    }
}
