/*
 * Checks that ComponentReference fills marked fields, that the layered intelligence state machine
 * runs its callbacks in order, and how unit classes and teams answer. Probe carries the marked
 * fields. LogState writes every callback into a shared Log, and ProbeBrain passes its machine to a
 * Build delegate. The state tests compare whole Log sequences, so they pin down the exact order of
 * register, enter, fixed tick, transition predicates, update and exit, across layers and nested
 * sub-layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Component references, the AI state machine, unit classes and teams.
/// </summary>
public class InfrastructureTests
{
    // ---- fixtures: a component with marked fields, a state that logs, a brain that registers them ----

    public class ProbeBase : MonoBehaviour
    {
        /// <summary>
        /// Base and derived class each declare a private Body; the test expects Init to fill both.
        /// </summary>
        [ComponentReference] private Rigidbody Body;
        public Rigidbody BaseBody { get { return Body; } }
    }

    public class Probe : ProbeBase
    {
        [ComponentReference] private Rigidbody Body;
        public Rigidbody OwnBody { get { return Body; } }
        [ComponentReference] public IUnitClass UnitClass;
        /// <summary>
        /// The unit has no Collider; Optional lets this stay null, as the test expects.
        /// </summary>
        [ComponentReference(Optional = true)] public Collider Missing;
        [ComponentReferenceList] public ITeamAssignment[] Teams;
        /// <summary>
        /// No IDeathListener exists on the unit; the test expects an empty array here, not null.
        /// </summary>
        [ComponentReferenceList] public IDeathListener[] NoListeners;
        /// <summary>
        /// InChildren also picks up the turret's UnitPartClass, giving 2 with the root's UnitClass.
        /// </summary>
        [ComponentReferenceList(InChildren = true)] public IUnitClass[] AllClasses;
    }

    [Serializable]
    public class LogState : IntelligenceStateBase
    {
        public string Name;
        public List<string> Log;
        public Action<IIntelligenceStateMachine> Register;
        [ComponentReference] public IUnitClass UnitClass;

        /// <summary>
        /// Init runs before the Register callback, so UnitClass is already filled from the host
        /// GameObject when sub-states are registered.
        /// </summary>
        protected override void OnRegister()
        {
            ComponentReference.Init(this);
            Log.Add(Name + ".Register");
            // Register is handed the machine this state is being registered in, so a state can
            // register sub-states under itself.
            if (Register != null) Register(Machine);
        }
        protected override void OnEnter() { Log.Add(Name + ".Enter"); }
        protected override void OnExit() { Log.Add(Name + ".Exit"); }
        protected override void OnUpdateState() { Log.Add(Name + ".Update"); }
        protected override void OnFixedUpdateState() { Log.Add(Name + ".Fixed"); }
        protected override void OnTransition(IIntelligenceState source, IIntelligenceState dest)
        {
            // Both casts assume the machine only holds LogState instances, which holds for every
            // machine built here.
            Log.Add(Name + ".Transition(" + ((LogState)source).Name + "->" + ((LogState)dest).Name + ")");
        }
    }

    public class ProbeBrain : StateMachineIntelligenceBase
    {
        public Action<IIntelligenceStateMachine> Build;
        /// <summary>
        /// Build must be set before the brain starts, or this call throws.
        /// </summary>
        protected override void StartMachine(IIntelligenceStateMachine machine) { Build(machine); }
    }

    /// <summary>
    /// Shared by every LogState made through State, so a single log records calls across all states
    /// in order.
    /// </summary>
    readonly List<string> Log = new List<string>();

    LogState State(string name, GameObject host, Action<IIntelligenceStateMachine> register = null)
    {
        return new LogState { Name = name, Log = Log, GameObject = host, Register = register };
    }

    /// <summary>A unit root with class, team, body and death controller, built inactive then woken as a prefab is.</summary>
    static GameObject Unit(GameTeam team, Action<GameObject> extra = null)
    {
        // The unit is built inactive, and extra runs before SetActive(true), so an added
        // ProbeBrain has Build set before it starts.
        var unit = new GameObject("Unit");
        unit.SetActive(false);
        unit.AddComponent<Rigidbody>();
        var unitClass = unit.AddComponent<UnitClass>();
        unitClass.UnitType = UnitType.HeavyTank;
        unitClass.Heaviness = UnitHeaviness.Heavy;
        unit.AddComponent<IdentTeamAssignment>().Team = team;
        unit.AddComponent<UnitDeathController>();
        if (extra != null) extra(unit);
        unit.SetActive(true);
        return unit;
    }

    static GameObject Part(GameObject unit)
    {
        var part = new GameObject("Turret");
        part.SetActive(false);
        part.transform.SetParent(unit.transform);
        // The part class points at the unit, which is how it answers IsPart, type and heaviness in
        // the team test.
        part.AddComponent<UnitPartClass>().Parent = unit;
        part.SetActive(true);
        return part;
    }

    public InfrastructureTests() { TestWorld.Clear(); }

    [Fact]
    public void ComposedUnit_BrainFillsItsReferences_EntersStatesTicksAndSwitches()
    {
        bool engage = false;
        LogState idle = null, engaged = null;
        var unit = Unit(GameTeam.TeamRed, u => u.AddComponent<ProbeBrain>().Build = m =>
        {
            var layer = m.RegisterLayer("Steering");
            m.RegisterState(layer, idle = State("Idle", u));
            m.RegisterState(layer, engaged = State("Engaged", u));
            // The predicate reads engage on each tick, so flipping the flag later is enough to
            // switch.
            m.RegisterTransition(idle, engaged, () => engage);
        });

        EngineHost.Step();
        // The default (first registered) state is entered on the first step, before its fixed and
        // update ticks.
        Assert.Equal(new[] { "Idle.Register", "Engaged.Register", "Idle.Enter", "Idle.Fixed", "Idle.Update" }, Log);
        Assert.Same(unit.GetComponent<UnitClass>(), idle.UnitClass);

        Log.Clear();
        engage = true;
        EngineHost.Step();
        // The switch happens after the fixed tick and before the update, so Engaged gets only the
        // update on this step.
        Assert.Equal(new[] { "Idle.Fixed", "Idle.Exit", "Engaged.Enter", "Engaged.Update" }, Log);
        Assert.True(engaged.Active);
        Assert.False(idle.Active);

        // Death (through the death controller the base class found in its private field) stops the brain.
        unit.GetComponent<UnitDeathController>().Die();
        Assert.False(engaged.Active);
        Log.Clear();
        EngineHost.Step();
        Assert.Empty(Log);
        Assert.False(unit.GetComponent<ProbeBrain>().enabled);
    }

    [Fact]
    public void ComponentReference_FillsPrivateBaseFields_ByInterface_ListsTypedAndNeverNull()
    {
        var unit = Unit(GameTeam.TeamBlue);
        Part(unit);
        var probe = unit.AddComponent<Probe>();
        ComponentReference.Init(probe);
        // Calling Init twice must not duplicate list entries; Teams stays at one element.
        ComponentReference.Init(probe);

        var body = unit.GetComponent<Rigidbody>();
        Assert.Same(body, probe.BaseBody);
        Assert.Same(body, probe.OwnBody);
        Assert.Same(unit.GetComponent<UnitClass>(), probe.UnitClass);
        Assert.Null(probe.Missing);
        Assert.Single(probe.Teams);
        // The list comes back as an array of the interface type, not of the concrete component.
        Assert.IsType<ITeamAssignment[]>(probe.Teams);
        Assert.NotNull(probe.NoListeners);
        Assert.Empty(probe.NoListeners);
        Assert.Equal(2, probe.AllClasses.Length);

        var state = State("S", unit);
        ComponentReference.Init(state);
        Assert.Same(unit.GetComponent<UnitClass>(), state.UnitClass);
    }

    [Fact]
    public void Machine_DefaultIsFlaggedOrFirst_EnteredBeforeAnyTickOrPredicate_LayersSideBySide()
    {
        var m = new IntelligenceStateMachine();
        var host = new GameObject("Host");
        var first = State("First", host);
        var flagged = State("Flagged", host);
        var other = State("Other", host);
        var a = m.RegisterLayer("A");
        m.RegisterState(a, first);
        // Passing true marks the default, so Flagged is entered even though First was registered
        // before it.
        m.RegisterState(a, flagged, true);
        m.RegisterState(m.RegisterLayer("B"), other);
        m.RegisterTransition(flagged, first, () => { Log.Add("Predicate"); return false; });
        Log.Clear();

        m.FixedUpdate();
        m.Update();
        // Both layers are entered before any tick. Within each tick the layers run in registration
        // order, and predicates are checked after the fixed ticks.
        Assert.Equal(new[] { "Flagged.Enter", "Other.Enter", "Flagged.Fixed", "Other.Fixed", "Predicate", "Flagged.Update", "Other.Update" }, Log);
    }

    [Fact]
    public void Machine_FirstTrueTransitionWins_OnlyFromTheActiveState_ParentHearsSubLayerSwitch()
    {
        var m = new IntelligenceStateMachine();
        var host = new GameObject("Host");
        LogState a = State("A", host), b = State("B", host), c = State("C", host), x = State("X", host);
        LogState parent = null;
        // Parent registers A, B and C under itself, forming a sub-layer whose default is A.
        parent = State("Parent", host, pm =>
        {
            pm.RegisterState(parent, a);
            pm.RegisterState(parent, b);
            pm.RegisterState(parent, c);
            // B is not active, so this predicate is never called and "B->C?" never appears in the
            // log.
            pm.RegisterTransition(b, c, () => { Log.Add("B->C?"); return true; });
            pm.RegisterTransition(a, c, () => false);
            pm.RegisterTransition(a, b, () => true);
            // A's transitions are tried in registration order: A->C is false, then A->B is true,
            // so the later A->C never gets a chance.
            pm.RegisterTransition(a, c, () => true);
        });
        m.RegisterState(m.RegisterLayer("Top"), parent);
        m.FixedUpdate();
        Log.Clear();

        m.Update();
        // The switch happens first, then the parent hears Transition(A->B), then parent and child
        // update.
        Assert.Equal(new[] { "A.Exit", "B.Enter", "Parent.Transition(A->B)", "Parent.Update", "B.Update" }, Log);
    }

    [Fact]
    public void Machine_SubLayersRunOnlyWhileParentActive_DefaultChildReenteredAndLeftFirst()
    {
        var m = new IntelligenceStateMachine();
        var host = new GameObject("Host");
        bool leave = false, back = false;
        LogState child = State("Child", host), side = State("Side", host), rest = State("Rest", host);
        LogState parent = null;
        parent = State("Parent", host, pm =>
        {
            pm.RegisterState(parent, child);
            // A second sub-layer under Parent, which runs alongside the default one.
            pm.RegisterState(pm.RegisterLayer(parent, "Parallel"), side);
        });
        var top = m.RegisterLayer("Top");
        m.RegisterState(top, parent);
        m.RegisterState(top, rest);
        m.RegisterTransition(parent, rest, () => leave);
        m.RegisterTransition(rest, parent, () => back);
        Log.Clear();
        m.Update();
        Assert.Equal(new[] { "Parent.Enter", "Child.Enter", "Side.Enter", "Parent.Update", "Child.Update", "Side.Update" }, Log);

        Log.Clear();
        leave = true;
        m.Update();
        // Leaving Parent exits its sub-layers in order before the parent itself exits.
        Assert.Equal(new[] { "Child.Exit", "Side.Exit", "Parent.Exit", "Rest.Enter", "Rest.Update" }, Log);

        Log.Clear();
        leave = false;
        back = true;
        m.Update();
        // Coming back re-enters the default child and every sub-layer.
        Assert.Equal(new[] { "Rest.Exit", "Parent.Enter", "Child.Enter", "Side.Enter", "Parent.Update", "Child.Update", "Side.Update" }, Log);
    }

    [Fact]
    public void Teams_AllyAndEnemyAreSymmetric_PartsAnswerForTheirUnit_NoTeamIsEnemy()
    {
        var red = Unit(GameTeam.TeamRed);
        var redPart = Part(red);
        var redFriend = Unit(GameTeam.TeamRed);
        var blue = Unit(GameTeam.TeamBlue);
        var bluePart = Part(blue);
        var scenery = new GameObject("Rock");
        ITeamAssignment redTeam = red.GetComponent<ITeamAssignment>(), blueTeam = blue.GetComponent<ITeamAssignment>();

        Assert.True(redTeam.IsAlly(redFriend) && redTeam.IsAlly(redPart) && !redTeam.IsEnemy(redFriend));
        Assert.True(redTeam.IsEnemy(bluePart) && blueTeam.IsEnemy(red) && !redTeam.IsAlly(blue));
        // The rock has no team component and is treated as an enemy, never an ally.
        Assert.True(redTeam.IsEnemy(scenery) && !redTeam.IsAlly(scenery));

        // A part's class answers for its unit.
        IUnitClass partClass = redPart.GetComponent<IUnitClass>();
        Assert.True(partClass.IsPart && !red.GetComponent<IUnitClass>().IsPart);
        Assert.Equal(UnitType.HeavyTank, partClass.UnitType);
        Assert.Equal(UnitHeaviness.Heavy, partClass.Heaviness);
    }
}
