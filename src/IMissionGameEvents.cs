/*
 * Game events a mission can observe: power-ups collected and used, coins collected and spent,
 * player moves, score, destroyed obstacles, purchases and beaten friends.
 */
using System;
 
public interface IMissionGameEvents
{
    event Action<PowerUp> CollectedPowerUp;
    event Action<int> CollectedCoin;
    event Action PlayerDodge;
    event Action PlayerJump;
    event Action PlayerSlide;
    event Action PlayerShoot;
    event Action<float> ScoreAdded;
    event Action<Destructable> DestroyedObstacle;
    event Action<StoreItemData> BoughtItem;
    event Action<int> SpentCoins;
    event Action<PowerUp> UsedPowerUp;
    event Action<int> FriendBeaten;
}
