public enum AudioName
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so adding one in the middle
    /// renumbers every later entry.
    /// </summary>
    Acquire,                        //获得

    Attack,                         //普通攻击

    BossDead,                       //Boss死亡

    BossSkillLanceOfLonginus,       //划水-浓缩精华

    BossSkillShadowlessSword,       //划水-无影剑

    BossSkillShake,                 //划水-震荡

    BossSkillSummon,                //划水-召唤

    BossWater,                      //喷水

    BrakePot,                       //砸沉油锅

    Bumper,                         //弹射

    Celebrate,                      //完成 task 庆祝音效

    Chest,                          //宝箱

    CollectCoin,                    //收集金币

    Confirm_Click,                  //点击确认按钮的声音

    Exit_Click,	                    //点击退出按钮的声音

    Explosion,                      //爆炸

    InitiativeSkill,                //主动技能

    Injured,                        //英雄受伤

    LevelTarget,                    //关卡目标

    Lose,                           //失败

    Magnet,                         //主角吸铁石效果

    MoveCar,	                    //2D移动到3D的时候

    PassivenSkill,                  //被动技能

    PuffBomb,                       //水面冒泡

    RoleSkillCrazyVolley,           //角色技能1                     

    RoleSkillDeadfulMelody,         //角色技能2

    RoleSkillExcalibur,             //角色技能3

    RoleSkillTornado,               //角色技能4

    RoleSkillWaterIceTears,         //角色技能5

    SettlementScore,                //结算界面飞出分数		

    Shield,                         //英雄查过一定高度

    Shoose,                         //设置开关

    ShootEnemy,                     //远程攻击命中

    UnLocked,	                    //解锁，33点击任意按钮，音效播放，关闭，打开gachabox、药水、任务 1

    Upgrade,                        //升级背景声音

    Victory,                        //胜利	

    Warning,                        //角色血量小于五分之一

    /// <summary>
    /// The three music entries come last: BOSS_BGM is 37, Level_BGM 38 and Main_BGM 39.
    /// </summary>
    BOSS_BGM,

    Level_BGM,

    Main_BGM,
}
