/*
 * Turns on the models of every config entry up to a one-based index and turns off those of later
 * entries, so the entries build up cumulatively as the index rises.
 */
using UnityEngine;

public class CharacteristicsController : MonoBehaviour
{
    public ConfigData[] configData;

    const int indexOffset = 1;

    public void SetEnableCharacteristics(int index)
    {
        // Converts to zero-based: index 2 enables entries 0 and 1, and 0 or less disables all.
        index--;

        for (int i = 0; i < configData.Length; i++)
        {
            ConfigData data = configData[i];

            if (data == null)
                continue;

            foreach(var model in data.models)
            {
                model.SetActive(i <= index);
            }
        }

    }

    [System.Serializable]
    public class ConfigData
    {
        public GameObject[] models;
    }
}
