/*
 * Migrates stored save data forward through an ordered list of save formats. The matching format
 * loads the data, each later format updates from the one before it, and the newest format runs
 * Setup.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Gravity.DravoRo
{
    public class GameSaveManager
    {
        List<IGameSave> versionList;

        public GameSaveManager()
        {
            versionList = new List<IGameSave>();
        }

        public bool UpdateSave(string versionString)
        {
            var target = versionList.Find(x => x.VersionString == versionString);
            if (target == null)
            {
                return false;
            }

            target.Load();

            if(target == versionList.Last())
            {
                target.Setup();
                return true;
            }

            var current = target;
            IGameSave old = null;
            // Example: with formats A, B and C and target A, the loop runs B.Update(A), then
            // C.Update(B), and then C.Setup() runs.
            for (int i = versionList.IndexOf(target) + 1; i < versionList.Count; i++)
            {
                old = versionList[i];
                bool success = old.Update(current);
                // A failed step stops the chain at once, so later formats are not updated and
                // Setup is not called.
                if(!success)
                {
                    Debug.LogErrorFormat("Update save failed. from {0} to {1}", current.VersionString, old.VersionString);
                    return false;
                }
                Debug.LogFormat("Update save files. from {0} to {1}", current.VersionString, old.VersionString);
                current = old;
            }

            old.Setup();

            return true;
        }
    }
}
