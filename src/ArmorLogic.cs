/*
 * Gives the player extra health and abilities in field battles and sieges, depending on which
 * configured armor pieces the main hero wears. On the first mission tick that has a main agent, it
 * reads the hero's battle equipment into a bitmask and SetArmorEnable applies a health bonus for
 * each bit. The cape bit also unlocks a key-triggered teleport to the immediate enemy. A full set
 * turns on damage return, which OnScoreHit applies by registering a scaled blow on nearby human
 * attackers.
 */
using System;
using System.Linq;

using TaleWorlds;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Engine;

using TaleWorlds.Localization;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;

using TaleWorlds.CampaignSystem;

namespace MagicArmor
{
    class ArmorLogic : MissionLogic
    {
        /// <summary>
        /// Shared with SubModule and read for piece names, the teleport key, the damage ratio, the
        /// effect switch and debug logging.
        /// </summary>
        private readonly ConfigParam config;

        /// <summary>
        /// Holds its default value until Initialize parses config.TPKey, which happens on the first
        /// tick that has a main agent.
        /// </summary>
        private InputKey _TKey;
        /// <summary>
        /// Set before Initialize runs, so if setup throws it is logged once and never retried in
        /// this mission.
        /// </summary>
        private bool _initialized = false;
        private ParticleSystem _ArmorParticle = null;
        private bool _ArmorEnabled = false;
        /// <summary>
        /// Identity rotation at the origin, raised by Elevate(0.1f), used as the bone-relative
        /// frame for both particle systems and passed by ref.
        /// </summary>
        private MatrixFrame _matrixFrame = new MatrixFrame(Mat3.Identity, new Vec3(0.0f, 0.0f, 0.0f, -1.0f)).Elevate(0.1f);
        public bool _Shadow = false;
        /// <summary>
        /// Set only by SetArmorEnable when the cape bit is present, and checked by BloodTPtoEny.
        /// </summary>
        private bool _TPEnable = false;

        public ArmorLogic(ConfigParam config)
        {
            this.config = config;
        }

        public void Initialize()
        {
            if (config.DebugOutput) LogHelper.WriteToFile("Mission Initialized","ArmorLogic");
            // Enum.Parse throws on a name that is not an InputKey member, so with a bad TPKey the
            // equipment check after this call is skipped for the whole mission.
            _TKey = (InputKey)Enum.Parse(typeof(InputKey), config.TPKey);
        }
        public override void OnMissionTick(float dt)
        {
            // In any other mission type the method returns before key handling or setup, so the
            // bonuses never apply there.
            bool teamAI = Mission.Current.MissionTeamAIType == Mission.MissionTeamAITypeEnum.FieldBattle || Mission.Current.MissionTeamAIType == Mission.MissionTeamAITypeEnum.Siege;
            if (teamAI == false) return;
            
            // Checked before setup, so a press on the tick that initializes is ignored.
            if (Input.IsKeyPressed(_TKey) && _initialized)
            {
                BloodTPtoEny();
            }

            try
            {
                if (!_initialized && Mission.Current != null && Agent.Main != null)
                {
                    _initialized = true;
                    this.Initialize();
                
                    Equipment myEquipment = Hero.MainHero.BattleEquipment;
                    // Bitmask with body 1, head 2, cape 4, legs 8 and gloves 16. For example, body
                    // plus cape gives 5 and all five pieces give 31. A piece counts only if its
                    // displayed name text equals the configured string exactly.
                    int nPieces = 0;
                    if(myEquipment != null)
                    {
                        var armorPiece = myEquipment.GetEquipmentFromSlot(EquipmentIndex.Body);
                        var headPiece = myEquipment.GetEquipmentFromSlot(EquipmentIndex.Head);
                        var handsPiece = myEquipment.GetEquipmentFromSlot(EquipmentIndex.Gloves);
                        var legPiece = myEquipment.GetEquipmentFromSlot(EquipmentIndex.Leg);
                        var capePiece = myEquipment.GetEquipmentFromSlot(EquipmentIndex.Cape);

                        if(!armorPiece.IsEmpty) if( armorPiece.Item.Name.ToString() == config.Armor) nPieces += 1;
                        if(!headPiece.IsEmpty) if(headPiece.Item.Name.ToString() == config.Head) nPieces += 2;
                        if(!capePiece.IsEmpty) if(capePiece.Item.Name.ToString() == config.Cape) nPieces += 4;
                        if(!legPiece.IsEmpty) if(legPiece.Item.Name.ToString() == config.Legs) nPieces += 8;
                        if(!handsPiece.IsEmpty) if(handsPiece.Item.Name.ToString() == config.Gloves) nPieces += 16;
                    }
                    
                    // With no matching piece, nothing is applied and the player keeps normal
                    // health.
                    if (nPieces > 0)
                    {
                        // Logs the mask in base 2, so 5 is written as "101".
                        if (config.DebugOutput) LogHelper.WriteToFile("Binary bEquipPiece : " + Convert.ToString(nPieces, 2),"OnMissionTick");
                        SetArmorEnable(nPieces);
                    }
                }
            }
            catch (Exception ed)
            {
                LogHelper.WriteToFile(ed.Message, "MissionTick");
            }
        }

        private void BloodTPtoEny()
        {
            // Does nothing without a main agent, while mounted or when there is no immediate enemy.
            if (Agent.Main == null || Agent.Main.ImmediateEnemy == null || Agent.Main.HasMount) return;
            // Stays off unless the cape bit was set at mission start.
            if (!_TPEnable) return;

            Agent agentTarget = Agent.Main.ImmediateEnemy;
            Skeleton agentSkeleton = agentTarget.AgentVisuals.GetSkeleton();
            // Attaches the "invoker" effect to the target's thorax bone before the player is moved
            // onto the target's position.
            ParticleSystem.CreateParticleSystemAttachedToBone("invoker", agentSkeleton, Game.Current.HumanMonster.ThoraxLookDirectionBoneIndex, ref _matrixFrame);
            Agent.Main.TeleportToPosition(agentTarget.Position);
        }
        /// <summary>
        /// Each set bit adds 5 to both HealthLimit and Health, so Pieces = 5 gives +10 and a full
        /// set gives +25. It runs once per mission, from the first-tick setup.
        /// </summary>
        private void SetArmorEnable(int Pieces)
        {
            if (config.DebugOutput) LogHelper.WriteToFile("in SetArmorEnable : " + Pieces.ToString(), "ArmorLogic");
            try
            {
                if (Agent.Main != null)
                {
                    int isEquip = Pieces & 1;
                    if (isEquip > 0) {
                        Agent.Main.HealthLimit += 5; //BodyArmor
                        Agent.Main.Health += 5;
                    }
                    isEquip = Pieces & 2;
                    if (isEquip > 0) {
                        Agent.Main.HealthLimit += 5; //Head
                        Agent.Main.Health += 5;
                    }
                    isEquip = Pieces & 4;
                    if (isEquip > 0) {
                        Agent.Main.HealthLimit += 5; //Cape
                        Agent.Main.Health += 5;
                        // The cape also unlocks the teleport key.
                        _TPEnable = true;
                    }
                    isEquip = Pieces & 8;
                    if (isEquip > 0) {
                        Agent.Main.HealthLimit += 5; //Legs
                        Agent.Main.Health += 5;
                    }
                    isEquip = Pieces & 16;
                    if (isEquip > 0) {
                        Agent.Main.HealthLimit += 5; //Gloves
                        Agent.Main.Health += 5;
                    }

                    // Only the exact full mask enables damage return. For example, 30 (everything
                    // but body armor) gives health only.
                    if (Pieces == 31)
                    {
                       InformationManager.DisplayMessage(new InformationMessage("Demonic armor bonus : Activated Mission : " + Mission.Current.MissionTeamAIType.ToString()));
                        _ArmorEnabled = true;
                        Skeleton agentSkeleton = Agent.Main.AgentVisuals.GetSkeleton();
                        // The burning effect needs both a skeleton and config.Effect, but damage
                        // return is already on either way.
                        if (agentSkeleton != null && config.Effect)
                        {
                            _ArmorParticle = ParticleSystem.CreateParticleSystemAttachedToBone("psys_game_burning_agent", agentSkeleton, Game.Current.HumanMonster.ThoraxLookDirectionBoneIndex, ref _matrixFrame);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteToFile(e.Message, "Armor error");
            }
        }

        /// <summary>
        /// Reacts to hits involving the main agent once the full set is active. A human attacker
        /// within 12 units of the player is hit back, and a hit by the player carrying the special
        /// weapon kind is reported.
        /// </summary>
        public override void OnScoreHit(Agent affectedAgent, Agent affectorAgent, int affectorWeaponKind, bool isBlocked, float damage, float movementSpeedDamageModifier, float hitDistance, AgentAttackType attackType, float shotDifficulty, int weaponCurrentUsageIndex)
        {           
            base.OnScoreHit(affectedAgent, affectorAgent, affectorWeaponKind, isBlocked, damage, movementSpeedDamageModifier, hitDistance, attackType, shotDifficulty, weaponCurrentUsageIndex);
            try
            {
                // Mounts and other non-human attackers, and hits from 12 units or farther, get
                // nothing back.
                if (_ArmorEnabled && affectorAgent != null && (affectedAgent == Agent.Main) && affectorAgent.IsHuman && hitDistance < 12.0f)
                {
                    // The player is the first argument and the attacker the second, so the blow is
                    // owned by the player's index and positioned at the attacker's eyes.
                    // RegisterBlow then applies it to the attacker.
                    Blow blow = this.CreateBlow(affectedAgent, affectorAgent, damage);
                    affectorAgent.RegisterBlow(blow);

                }
                else if (_ArmorEnabled && affectorAgent == Agent.Main && affectorWeaponKind == 67109974)
                {
                    // Reached when the player's hit carries the same weapon kind value that
                    // CreateBlow writes as MissileItemKind. It logs and shows the damage dealt.
                    if (config.DebugOutput) LogHelper.WriteToFile("Agent : " + affectedAgent.Name + "  health: " + affectedAgent.Health.ToString(),"Return Damage");
                    InformationManager.DisplayMessage(new InformationMessage(affectedAgent.Name + " received damage : " + damage.ToString(), Color.ConvertStringToColor("#D65252FF")));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteToFile(ex.Message, "OnScoreIt error");
            }
        }

        /// <summary>
        /// Builds a fully specified blow, already marked as calculated, so the engine gets fixed
        /// fields instead of deriving them from a weapon.
        /// </summary>
        private Blow CreateBlow(Agent attacker, Agent victim, float damage)
        {
            Blow blow = new Blow(attacker.Index);

            blow.VictimBodyPart = BoneBodyPartType.Neck;
            blow.AttackType = AgentAttackType.Standard;
            blow.WeaponRecord = default(BlowWeaponRecord);
            // The weapon record is reset and then given AffectsArea and Burning, and the missile
            // record below copies these same flags.
            blow.WeaponRecord.WeaponFlags = blow.WeaponRecord.WeaponFlags | WeaponFlags.AffectsArea | WeaponFlags.Burning;
            blow.MissileRecord.IsValid = true;
            blow.MissileRecord.CurrentPosition = victim.GetEyeGlobalPosition();
            blow.MissileRecord.MissileItemKind = 67109974;
            blow.MissileRecord.StartingPosition = victim.GetEyeGlobalPosition();
            blow.MissileRecord.WeaponFlags = blow.WeaponRecord.WeaponFlags;
            blow.StrikeType = StrikeType.Invalid;
            blow.DamageType = DamageTypes.Blunt;
            blow.NoIgnore = false;
            blow.AttackerStunPeriod = 0f;
            blow.DefenderStunPeriod = 0f;
            // CrushThrough and KnockDown are combined as the blow flags.
            blow.BlowFlag = BlowFlags.CrushThrough;
            blow.BlowFlag |= BlowFlags.KnockDown;

            blow.Position = victim.GetEyeGlobalPosition();
            blow.BoneIndex = 0;
            blow.Direction = victim.LookDirection;
            blow.SwingDirection = victim.LookDirection;
            blow.BaseMagnitude = 0.0f;
            blow.MovementSpeedDamageModifier = 1f;
            // Scales the incoming hit and truncates it to an int. For example, 20 damage with
            // Ratio 0.9 gives 20 × 0.9 × 4 = 72. Armor absorption is set to zero.
            blow.InflictedDamage = (int)(damage*config.Ratio*4.0f);
            blow.SelfInflictedDamage = 0;
            blow.AbsorbedByArmor = 0.0f;
            blow.DamageCalculated = true;
 
            return blow;
        }
    }
}
