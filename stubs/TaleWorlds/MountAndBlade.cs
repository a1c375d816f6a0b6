// Stand-in for the game's API (TaleWorlds.MountAndBlade): the module loader, missions, their
// behaviours and agents, and blows. The game's world is not rebuilt: a mission holds just its
// behaviours and agents, and ticks and blows come from the host (the example, the tests).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad()
        {
        }

        public virtual void OnMissionBehaviourInitialize(Mission mission)
        {
        }
    }

    /// <summary>The game's module loader.</summary>
    public static class Module
    {
        private static readonly Dictionary<string, List<MBSubModuleBase>> loaded = new Dictionary<string, List<MBSubModuleBase>>();

        internal static IEnumerable<MBSubModuleBase> SubModules
        {
            get { return loaded.Values.SelectMany(subModules => subModules); }
        }

        /// <summary>
        /// Reads Modules/NAME/SubModule.xml under BasePath.Name, creates each class that it names and
        /// calls its OnSubModuleLoad. Loading a module again replaces it.
        /// </summary>
        public static List<MBSubModuleBase> Load(string moduleName)
        {
            List<MBSubModuleBase> subModules = new List<MBSubModuleBase>();
            XDocument manifest = XDocument.Load(BasePath.Name + "Modules/" + moduleName + "/SubModule.xml");
            foreach (XElement element in manifest.Descendants("SubModule"))
            {
                // The stub loads the assembly by name alone, from wherever the host can resolve
                // it, whereas the game loads the DLL from the module's own bin folder.
                Assembly assembly = Assembly.Load(Path.GetFileNameWithoutExtension((string)element.Element("DLLName").Attribute("value")));
                Type type = assembly.GetType((string)element.Element("SubModuleClassType").Attribute("value"), true);
                MBSubModuleBase subModule = (MBSubModuleBase)Activator.CreateInstance(type);
                subModule.OnSubModuleLoad();
                subModules.Add(subModule);
            }
            loaded[moduleName] = subModules;
            return subModules;
        }
    }

    public class MissionLogic
    {
        public virtual void OnMissionTick(float dt)
        {
        }

        public virtual void OnScoreHit(Agent affectedAgent, Agent affectorAgent, int affectorWeaponKind, bool isBlocked, float damage, float movementSpeedDamageModifier, float hitDistance, AgentAttackType attackType, float shotDifficulty, int weaponCurrentUsageIndex)
        {
        }
    }

    public class Mission
    {
        public enum MissionTeamAITypeEnum
        {
            NoTeamAI, FieldBattle, Siege
        }

        public static Mission Current { get; private set; }

        public MissionTeamAITypeEnum MissionTeamAIType { get; }

        internal readonly List<MissionLogic> Behaviours = new List<MissionLogic>();
        internal readonly List<Agent> Agents = new List<Agent>();

        private Mission(MissionTeamAITypeEnum missionTeamAIType)
        {
            MissionTeamAIType = missionTeamAIType;
        }

        /// <summary>The game's part: the new mission becomes Current and each loaded module initialises it.</summary>
        public static Mission Start(MissionTeamAITypeEnum missionTeamAIType)
        {
            Agent.Main = null;
            Current = new Mission(missionTeamAIType);
            foreach (MBSubModuleBase subModule in Module.SubModules) subModule.OnMissionBehaviourInitialize(Current);
            return Current;
        }

        public void AddMissionBehaviour(MissionLogic behaviour)
        {
            Behaviours.Add(behaviour);
        }

        /// <summary>The game's part: a human agent with 100 health; the player's becomes Agent.Main.</summary>
        public Agent SpawnAgent(string name, Vec3 position, bool isMain = false)
        {
            Agent agent = new Agent(Agents.Count, name, position);
            Agents.Add(agent);
            if (isMain) Agent.Main = agent;
            return agent;
        }

        /// <summary>The game's part: one tick, during which the given keys are reported pressed.</summary>
        public void Tick(float dt, params InputKey[] pressedKeys)
        {
            Input.Pressed.UnionWith(pressedKeys);
            foreach (MissionLogic behaviour in Behaviours) behaviour.OnMissionTick(dt);
            Input.Pressed.Clear();
        }
    }

    public class AgentVisuals
    {
        private readonly Skeleton skeleton;

        internal AgentVisuals(Skeleton skeleton)
        {
            this.skeleton = skeleton;
        }

        public Skeleton GetSkeleton()
        {
            return skeleton;
        }
    }

    public class Agent
    {
        public static Agent Main { get; internal set; }

        public int Index { get; }
        public string Name { get; }
        public Vec3 Position { get; private set; }
        public float Health { get; set; } = 100f;
        public float HealthLimit { get; set; } = 100f;
        public bool IsHuman { get; set; } = true;
        public bool HasMount { get; set; }
        public Agent ImmediateEnemy { get; set; }
        public Vec3 LookDirection { get; } = new Vec3(0f, 1f, 0f);
        public AgentVisuals AgentVisuals { get; }

        internal Agent(int index, string name, Vec3 position)
        {
            Index = index;
            Name = name;
            Position = position;
            AgentVisuals = new AgentVisuals(new Skeleton(name));
        }

        public Vec3 GetEyeGlobalPosition()
        {
            return Position;
        }

        public void TeleportToPosition(Vec3 position)
        {
            Position = position;
        }

        /// <summary>
        /// Takes the blow's damage off Health and reports the hit to each behaviour of the mission,
        /// with the agent whose Index owns the blow as affector. A player left with no health is
        /// removed: Agent.Main becomes null.
        /// </summary>
        public void RegisterBlow(Blow blow)
        {
            Health -= blow.InflictedDamage;
            Agent affector = Mission.Current.Agents.Find(agent => agent.Index == blow.OwnerId);
            int weaponKind = blow.MissileRecord.IsValid ? blow.MissileRecord.MissileItemKind : -1;
            float hitDistance = affector == null ? 0f : affector.Position.DistanceTo(Position);
            foreach (MissionLogic behaviour in Mission.Current.Behaviours)
            {
                // The stub reports every hit as unblocked, with shot difficulty 0 and weapon usage
                // index 0, whereas the game passes the values of the actual hit.
                behaviour.OnScoreHit(this, affector, weaponKind, false, blow.InflictedDamage, blow.MovementSpeedDamageModifier, hitDistance, blow.AttackType, 0f, 0);
            }
            if (Health <= 0f && Main == this) Main = null;
        }
    }

    public struct BlowWeaponRecord
    {
        public WeaponFlags WeaponFlags;
    }

    public struct BlowMissileRecord
    {
        public bool IsValid;
        public Vec3 CurrentPosition;
        public int MissileItemKind;
        public Vec3 StartingPosition;
        public WeaponFlags WeaponFlags;
    }

    public class Blow
    {
        public int OwnerId;
        public BoneBodyPartType VictimBodyPart;
        public AgentAttackType AttackType;
        public BlowWeaponRecord WeaponRecord;
        public BlowMissileRecord MissileRecord;
        public Vec3 Position;
        public StrikeType StrikeType;
        public DamageTypes DamageType;
        public bool NoIgnore;
        public float AttackerStunPeriod;
        public float DefenderStunPeriod;
        public BlowFlags BlowFlag;
        public sbyte BoneIndex;
        public Vec3 Direction;
        public Vec3 SwingDirection;
        public float BaseMagnitude;
        public float MovementSpeedDamageModifier;
        public int InflictedDamage;
        public int SelfInflictedDamage;
        public float AbsorbedByArmor;
        public bool DamageCalculated;

        public Blow(int ownerIndex)
        {
            OwnerId = ownerIndex;
        }
    }
}
