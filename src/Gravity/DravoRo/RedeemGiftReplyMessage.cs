/*
 * Lists pet food item IDs with amounts; the message's list is created empty in its constructor.
 */
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class PetFoodData
    {
        public string ItemID;
        public int Amount;
    }

    public class PetFoodMessage
    {
        public List<PetFoodData> FoodDataList;
        public PetFoodMessage()
        {
            FoodDataList = new List<PetFoodData>();
        }
    }
}
