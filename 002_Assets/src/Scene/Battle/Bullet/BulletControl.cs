/*
 * Owns every live player and monster bullet and advances them once per OnUpdate. Each player
 * bullet is first checked against the current scene map. A hit damages the block, reports kills to
 * the achievement, daily task and player systems, and triggers or destroys the block. Each monster
 * bullet is checked against the player's collider bounds, and a hit changes the player's energy. A
 * bullet whose OnUpdate returns true is disposed and removed. Dispose releases every bullet in
 * both lists.
 */
using UnityEngine;

using System.Collections.Generic;

namespace ARunGame
{
    public class BulletControl
    {
        List<PlayerBullet> m_lstPlayerBullets;
        List<BulletBase> m_lstMonsterBullets;

        /// <summary>
        /// Counts player bullets in flight. It goes up in FirePlayerBullet and down when OnUpdate
        /// removes a finished player bullet.
        /// </summary>
        int m_dwPlayerBulletCount = 0;

        public BulletControl(GameManager gManager)
        {
            gameManager = gManager;

            m_lstPlayerBullets = new List<PlayerBullet>();
            m_lstMonsterBullets = new List<BulletBase>();
        }

        public GameManager gameManager { get; private set; }

        public int GetPlayerBullerCount()
        {
            return m_dwPlayerBulletCount;
        }

        public void OnUpdate()
        {
            // The loop runs backwards so RemoveAt(i) does not shift bullets that are still to be
            // visited. Collision is tested before the bullet moves in this frame.
            for (int i = m_lstPlayerBullets.Count - 1; i >= 0; i--)
            {
                GridBlockBase block = gameManager.mapManager.GetCurrentSceneMap().CheckBullet(m_lstPlayerBullets[i]);
                if (block != null)
                {
                    if (block is GridTargetAble)
                    {
                        GridTargetAble target = block as GridTargetAble;
                        // Only a true result from UnderAttack leads to the kill reports below.
                        if (target.UnderAttack(m_lstPlayerBullets[i].GetAttack()))
                        {
                            if (block is GridBreakAble)
                            {
                                // achievement
                                PlayerManager.instance.PlayerAchievement.OnAchievement(eAchievementCondition.eAchievementCondition_MonsterKill,
                                    (uint)target.type, 1);
                                
                                gameManager.playerControl.OnKillBreakAble(block.GetTrans().position);
                            }
                            else if (block is GridBoss)
                            {
                                gameManager.playerControl.OnKillBoss(block.GetTrans().position);

                                // daily task
                                uint type = 0;
                                // The daily task gets type 0 for a normal scene and type 1 for any
                                // other scene type.
                                if (gameManager.GetSceneType() == eGameSceneType.eGameSceneType_Normal)
                                    type = 0;
                                else
                                    type = 1;
                                PlayerManager.instance.PlayerDailyTask.OnDailyTask(eDailyTaskCondition.eDailyTaskCondition_Boss_Kill, type, 1);
                            } 
                        }
                        
                    }
                   
                    // These effects run on any hit, whether or not UnderAttack reported a kill. A
                    // breakable triggers its group in the map, and an obstacle is hidden and
                    // destroyed.
                    if (block is GridBreakAble)
                    {
                        GridBreakAble breakable = block as GridBreakAble;
                        breakable.singleSceneMap.TriggerObjects(breakable.MapBlockOffset, breakable.GetGroup(), breakable.GetNeedTriggerCount());
                    }

                    else if (block is GridObstacle)
                    {
                        GridObstacle obs = block as GridObstacle;
                        obs.GetGameObject().SetActive(false);
                        obs.OnHide();
                        obs.PlaySelfDestruct();

                        gameManager.playerControl.OnKillObstacle(block.GetTrans().position);
                    }
                }


                // A true result from a bullet's OnUpdate means it has finished. The bullet then
                // releases its objects and leaves the list.
                if (m_lstPlayerBullets[i].OnUpdate())
                {
                    m_dwPlayerBulletCount--;
                    m_lstPlayerBullets[i].SelfDispose();
                    m_lstPlayerBullets.RemoveAt(i);
                }
            }

            for (int i = m_lstMonsterBullets.Count - 1; i >= 0; i--)
            {
                // A monster bullet is tested against the player's collider bounds before it moves
                // in this frame.
                if (m_lstMonsterBullets[i].CheckCollider(gameManager.playerControl.CharacterControl.GetCollider()))
                {
                    // The attack value goes to EnegryChange with false. When that call returns
                    // true, the player is put into revive slowdown.
                    if (gameManager.playerControl.EnegryChange(m_lstMonsterBullets[i].GetAttack(), false))
                        gameManager.playerControl.SetReviveSlowdown();
                }

                if (m_lstMonsterBullets[i].OnUpdate())
                {
                    m_lstMonsterBullets[i].SelfDispose();
                    m_lstMonsterBullets.RemoveAt(i);
                }
            }
        }

        public void FirePlayerBullet(PlayerBullet bullet)
        {
            m_lstPlayerBullets.Add(bullet);
            m_dwPlayerBulletCount++;
        }

        public void FireMonsterBullet(BulletBase bullet)
        {
            m_lstMonsterBullets.Add(bullet);
        }

        /// <summary>
        /// Every bullet releases its own objects before the lists are emptied.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < m_lstPlayerBullets.Count; i++)
                m_lstPlayerBullets[i].SelfDispose();

            for (int i = 0; i < m_lstMonsterBullets.Count; i++)
                m_lstMonsterBullets[i].SelfDispose();

            m_lstPlayerBullets.Clear();
            m_lstMonsterBullets.Clear();
        }

    }
}
