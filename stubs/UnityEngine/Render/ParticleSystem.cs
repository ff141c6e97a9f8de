// Stand-in for Unity's ParticleSystem (not Unity's code): it keeps its settings (modules write
// through to the system as in Unity), plays and stops by the loop's clock (time, isPlaying), and
// keeps the particles given to Emit/SetParticles; nothing is simulated or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoConstants = 3 }
	public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2 }
	public enum ParticleSystemShapeType { Cone = 4, Box = 5, Mesh = 6, Rectangle = 18 }
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
	public enum ParticleSystemScalingMode { Local = 1, Shape = 2 }
	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

	public class Gradient
	{
		public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[0];
		public Color Evaluate(float time)
		{
			Color c = Color.white;
			if (colorKeys.Length > 0)
			{
				c = colorKeys[0].color;
				for (int i = 1; i < colorKeys.Length; i++)
					if (time >= colorKeys[i - 1].time && time <= colorKeys[i].time)
					{
						float span = colorKeys[i].time - colorKeys[i - 1].time;
						c = Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, span > 0 ? (time - colorKeys[i - 1].time) / span : 1f);
						break;
					}
					else if (time > colorKeys[i].time) c = colorKeys[i].color;
			}
			return c;
		}
	}
	public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }

	public sealed class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode { get; set; }
			public float constant { get { return constantMax; } set { constantMax = value; } }
			public float constantMin { get; set; }
			public float constantMax { get; set; }
			public float curveMultiplier { get; set; }
			public AnimationCurve curve { get; set; }
			public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMax = constant; }
			public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
			public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; }
			public float Evaluate(float time)
			{
				switch (mode)
				{
					case ParticleSystemCurveMode.Curve: return curve != null ? curve.Evaluate(time) * curveMultiplier : 0f;
					case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, 0.5f);
					default: return constantMax;
				}
			}
			public float Evaluate(float time, float lerpFactor) { return mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, lerpFactor) : Evaluate(time); }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode { get; set; }
			public Color color { get { return colorMax; } set { colorMax = value; } }
			public Color colorMin { get; set; }
			public Color colorMax { get; set; }
			public Gradient gradient { get; set; }
			public MinMaxGradient(Color color) : this() { colorMax = color; }
			public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
			public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; this.gradient = gradient; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
			public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float startLifetime { get; set; }
			public float remainingLifetime { get; set; }
			public float lifetime { get { return remainingLifetime; } set { remainingLifetime = value; } }
			public float startSize { get; set; }
			public float rotation { get; set; }
			public float angularVelocity { get; set; }
			public Color32 startColor { get; set; }
		}

		public struct EmitParams
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float startLifetime { get; set; }
			public float startSize { get; set; }
			public Color32 startColor { get; set; }
		}

		// Module settings, kept on the system so that module structs write through.
		internal sealed class Settings
		{
			public float duration = 5f, simulationSpeed = 1f, gravity, emissionRate = 10f;
			public bool loop = true, playOnAwake = true, emissionEnabled = true, shapeEnabled = true, tsaEnabled, prewarm;
			public int maxParticles = 1000;
			public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation = 0f, startDelay = 0f, gravityModifier = 0f, rateOverTime = 10f, rateOverDistance = 0f;
			public MinMaxCurve frameOverTime = 0f, startFrame = 0f;
			public MinMaxGradient startColor = Color.white;
			public ParticleSystemSimulationSpace simulationSpace;
			public ParticleSystemScalingMode scalingMode;
			public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
			public float radius = 1f, angle = 25f, arc = 360f;
			public Vector3 shapeScale = Vector3.one, shapePosition, shapeRotation, boxThickness;
			public Mesh shapeMesh;
			public int tilesX = 1, tilesY = 1, cycleCount = 1;
			public readonly Dictionary<string, bool> enabled = new Dictionary<string, bool>();
			public MinMaxGradient colorOverLifetime = Color.white;
			public MinMaxCurve sizeOverLifetime = 1f;
		}
		internal readonly Settings m_Settings = new Settings();

		public struct MainModule
		{
			readonly ParticleSystem m_PS;
			internal MainModule(ParticleSystem ps) { m_PS = ps; }
			Settings S { get { return m_PS.m_Settings; } }
			public float duration { get { return S.duration; } set { S.duration = value; } }
			public bool loop { get { return S.loop; } set { S.loop = value; } }
			public bool prewarm { get { return S.prewarm; } set { S.prewarm = value; } }
			public bool playOnAwake { get { return S.playOnAwake; } set { S.playOnAwake = value; } }
			public int maxParticles { get { return S.maxParticles; } set { S.maxParticles = value; } }
			public MinMaxCurve startLifetime { get { return S.startLifetime; } set { S.startLifetime = value; } }
			public MinMaxCurve startSpeed { get { return S.startSpeed; } set { S.startSpeed = value; } }
			public MinMaxCurve startSize { get { return S.startSize; } set { S.startSize = value; } }
			public MinMaxCurve startRotation { get { return S.startRotation; } set { S.startRotation = value; } }
			public MinMaxCurve startDelay { get { return S.startDelay; } set { S.startDelay = value; } }
			public MinMaxGradient startColor { get { return S.startColor; } set { S.startColor = value; } }
			public MinMaxCurve gravityModifier { get { return S.gravityModifier; } set { S.gravityModifier = value; } }
			public float simulationSpeed { get { return S.simulationSpeed; } set { S.simulationSpeed = value; } }
			public ParticleSystemSimulationSpace simulationSpace { get { return S.simulationSpace; } set { S.simulationSpace = value; } }
			public ParticleSystemScalingMode scalingMode { get { return S.scalingMode; } set { S.scalingMode = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_PS;
			internal EmissionModule(ParticleSystem ps) { m_PS = ps; }
			Settings S { get { return m_PS.m_Settings; } }
			public bool enabled { get { return S.emissionEnabled; } set { S.emissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return S.rateOverTime; } set { S.rateOverTime = value; } }
			public MinMaxCurve rateOverDistance { get { return S.rateOverDistance; } set { S.rateOverDistance = value; } }
			public MinMaxCurve rate { get { return S.rateOverTime; } set { S.rateOverTime = value; } }
		}

		public struct ShapeModule
		{
			readonly ParticleSystem m_PS;
			internal ShapeModule(ParticleSystem ps) { m_PS = ps; }
			Settings S { get { return m_PS.m_Settings; } }
			public bool enabled { get { return S.shapeEnabled; } set { S.shapeEnabled = value; } }
			public ParticleSystemShapeType shapeType { get { return S.shapeType; } set { S.shapeType = value; } }
			public float radius { get { return S.radius; } set { S.radius = value; } }
			public float angle { get { return S.angle; } set { S.angle = value; } }
			public float arc { get { return S.arc; } set { S.arc = value; } }
			public Vector3 scale { get { return S.shapeScale; } set { S.shapeScale = value; } }
			public Vector3 position { get { return S.shapePosition; } set { S.shapePosition = value; } }
			public Vector3 rotation { get { return S.shapeRotation; } set { S.shapeRotation = value; } }
			public Vector3 box { get { return S.shapeScale; } set { S.shapeScale = value; } }
			public Mesh mesh { get { return S.shapeMesh; } set { S.shapeMesh = value; } }
		}

		public struct TextureSheetAnimationModule
		{
			readonly ParticleSystem m_PS;
			internal TextureSheetAnimationModule(ParticleSystem ps) { m_PS = ps; }
			Settings S { get { return m_PS.m_Settings; } }
			public bool enabled { get { return S.tsaEnabled; } set { S.tsaEnabled = value; } }
			public int cycleCount { get { return S.cycleCount; } set { S.cycleCount = value; } }
			public MinMaxCurve frameOverTime { get { return S.frameOverTime; } set { S.frameOverTime = value; } }
			public MinMaxCurve startFrame { get { return S.startFrame; } set { S.startFrame = value; } }
		}

		// Modules with only an on/off switch here.
		public struct ToggleModule
		{
			readonly ParticleSystem m_PS; readonly string m_Name;
			internal ToggleModule(ParticleSystem ps, string name) { m_PS = ps; m_Name = name; }
			public bool enabled { get { bool v; return m_PS.m_Settings.enabled.TryGetValue(m_Name, out v) && v; } set { m_PS.m_Settings.enabled[m_Name] = value; } }
		}
		public struct ColorOverLifetimeModule
		{
			readonly ParticleSystem m_PS;
			internal ColorOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }
			public bool enabled { get { return new ToggleModule(m_PS, "col").enabled; } set { var t = new ToggleModule(m_PS, "col"); t.enabled = value; } }
			public MinMaxGradient color { get { return m_PS.m_Settings.colorOverLifetime; } set { m_PS.m_Settings.colorOverLifetime = value; } }
		}
		public struct SizeOverLifetimeModule
		{
			readonly ParticleSystem m_PS;
			internal SizeOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }
			public bool enabled { get { return new ToggleModule(m_PS, "sol").enabled; } set { var t = new ToggleModule(m_PS, "sol"); t.enabled = value; } }
			public MinMaxCurve size { get { return m_PS.m_Settings.sizeOverLifetime; } set { m_PS.m_Settings.sizeOverLifetime = value; } }
		}

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }
		public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }
		public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
		public SizeOverLifetimeModule sizeOverLifetime { get { return new SizeOverLifetimeModule(this); } }
		public ToggleModule collision { get { return new ToggleModule(this, "collision"); } }

		// legacy properties
		public float duration { get { return m_Settings.duration; } }
		public bool loop { get { return m_Settings.loop; } set { m_Settings.loop = value; } }
		public bool playOnAwake { get { return m_Settings.playOnAwake; } set { m_Settings.playOnAwake = value; } }
		public int maxParticles { get { return m_Settings.maxParticles; } set { m_Settings.maxParticles = value; } }
		public float startLifetime { get { return m_Settings.startLifetime.constant; } set { m_Settings.startLifetime = value; } }
		public float startSize { get { return m_Settings.startSize.constant; } set { m_Settings.startSize = value; } }
		public float startSpeed { get { return m_Settings.startSpeed.constant; } set { m_Settings.startSpeed = value; } }
		public float startDelay { get { return m_Settings.startDelay.constant; } set { m_Settings.startDelay = value; } }
		public Color startColor { get { return m_Settings.startColor.color; } set { m_Settings.startColor = value; } }

		// ---- playback by the loop's clock ----
		bool m_Playing, m_Paused, m_Started;
		float m_StartTime, m_PausedAt;
		readonly List<Particle> m_Particles = new List<Particle>();

		float Elapsed
		{
			get
			{
				if (!m_Started) return 0f;
				float t = (m_Paused ? m_PausedAt : Time.time) - m_StartTime;
				return t * m_Settings.simulationSpeed;
			}
		}
		public float time
		{
			get { float e = Elapsed; return m_Settings.loop && m_Settings.duration > 0f ? e % m_Settings.duration : Math.Min(e, m_Settings.duration); }
			set { m_StartTime = (m_Paused ? m_PausedAt : Time.time) - value / Math.Max(0.0001f, m_Settings.simulationSpeed); m_Started = true; }
		}
		/// <summary>
		/// For a non-looping system, play counts as over once duration plus the constant start
		/// lifetime has passed on the clock, whatever particles are stored; Unity keeps it playing
		/// until its emitted particles have died. A looping system stays playing until Stop or
		/// Pause.
		/// </summary>
		public bool isPlaying { get { return m_Playing && !m_Paused && (m_Settings.loop || Elapsed < m_Settings.duration + m_Settings.startLifetime.constant); } }


		IEnumerable<ParticleSystem> Targets(bool withChildren)
		{
			if (!withChildren) { yield return this; yield break; }
			foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) yield return p;
		}
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (var p in Targets(withChildren))
			{
				if (p.m_Paused) { p.m_StartTime += Time.time - p.m_PausedAt; p.m_Paused = false; }
				else if (!p.isPlaying) { p.m_StartTime = Time.time; p.m_Started = true; }
				p.m_Playing = true;
			}
		}
		public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (var p in Targets(withChildren))
			{
				p.m_Playing = false; p.m_Paused = false;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.m_Particles.Clear();
			}
		}
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			foreach (var p in Targets(withChildren)) if (p.m_Playing && !p.m_Paused) { p.m_Paused = true; p.m_PausedAt = Time.time; }
		}
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (var p in Targets(withChildren)) p.m_Particles.Clear(); }
		public bool IsAlive() { return IsAlive(true); }
		/// <summary>
		/// Stored particles never age or die in this stub, so once Emit or SetParticles has added
		/// any, IsAlive stays true until Clear or a Stop with StopEmittingAndClear; in Unity,
		/// particles die when their lifetime runs out.
		/// </summary>
		public bool IsAlive(bool withChildren) { foreach (var p in Targets(withChildren)) if (p.isPlaying || p.m_Particles.Count > 0) return true; return false; }
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
		public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }
		/// <summary>
		/// fixedTimeStep is ignored and no particles move: the call only shifts the clock so that
		/// time reads baseTime + t and the system sits paused, as Unity leaves it after Simulate.
		/// Example: simulationSpeed 2, restart true and t 3 set the start time 1.5 seconds before
		/// Time.time, and 1.5 × 2 gives an elapsed 3.
		/// </summary>
		public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
		{
			foreach (var p in Targets(withChildren))
			{
				float baseTime = restart ? 0f : p.time;
				p.m_Paused = true; p.m_Playing = true; p.m_PausedAt = Time.time; p.m_Started = true;
				p.m_StartTime = Time.time - (baseTime + t) / Math.Max(0.0001f, p.m_Settings.simulationSpeed);
			}
		}
		/// <summary>
		/// Every particle starts at the system's position with zero velocity and the constant parts
		/// of the start settings; Unity would place and aim them through the shape module and
		/// startSpeed. Emission stops at maxParticles, so Emit(5) with 998 stored adds 2.
		/// </summary>
		public void Emit(int count)
		{
			for (int i = 0; i < count && m_Particles.Count < m_Settings.maxParticles; i++)
				m_Particles.Add(new Particle { position = transform.position, startLifetime = m_Settings.startLifetime.constant, remainingLifetime = m_Settings.startLifetime.constant, startSize = m_Settings.startSize.constant, startColor = m_Settings.startColor.color });
		}
		/// <summary>
		/// The fields are copied as given, so a field left unset gives zero lifetime, zero size or
		/// an all-zero color; Unity fills unset fields from the system's own start settings.
		/// </summary>
		public void Emit(EmitParams emitParams, int count)
		{
			for (int i = 0; i < count && m_Particles.Count < m_Settings.maxParticles; i++)
				m_Particles.Add(new Particle { position = emitParams.position, velocity = emitParams.velocity, startLifetime = emitParams.startLifetime, remainingLifetime = emitParams.startLifetime, startSize = emitParams.startSize, startColor = emitParams.startColor });
		}
		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, m_Particles.Count);
			for (int i = 0; i < n; i++) particles[i] = m_Particles[i];
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			m_Particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++) m_Particles.Add(particles[i]);
		}
		public void SetParticles(Particle[] particles) { SetParticles(particles, particles.Length); }
	}
}
