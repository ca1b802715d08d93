/*
 * Sits between BossAI and the numbered subclasses: each override only forwards to the BossAI
 * version with its arguments unchanged. Awake, Update, OnDestroy and the five AnimEvent methods,
 * which take a string, have empty bodies.
 */
using UnityEngine;

namespace Solvenex
{
	public class BossAI_Hotfix_Base : BossAI
	{
		/// <summary>
		/// Hides the inherited Awake with new instead of overriding it, and the empty body never
		/// calls the BossAI version.
		/// </summary>
		protected new void Awake()
		{
		}

		protected override void Start()
		{
			base.Start();
		}

		void Update()
		{
		}

		void OnDestroy()
		{
		}

		protected override void BeAttackedManyTimes()
		{
			base.BeAttackedManyTimes();
		}

		public override void BossDie()
		{
			base.BossDie();
		}

		protected override void OnEventBossDieOnLocal()
		{
			base.OnEventBossDieOnLocal();
		}

		public override void PaintingEnd()
		{
			base.PaintingEnd();
		}

		public override void ResumeAI(float delay_timer = 0)
		{
			base.ResumeAI(delay_timer);
		}

		public override void StartAnim()
		{
			base.StartAnim();
		}

		/// <summary>
		/// The default stopTime of 2147483647 equals int.MaxValue, converted to a float.
		/// </summary>
		public override void StopAI(float stopTime = 2147483647)
		{
			base.StopAI(stopTime);
		}

		public override void StopPainting()
		{
			base.StopPainting();
		}

		public void AnimEvent_1(string data)
		{

		}

		public void AnimEvent_2(string data)
		{

		}

		public void AnimEvent_3(string data)
		{

		}

		public void AnimEvent_4(string data)
		{

		}

		public void AnimEvent_5(string data)
		{

		}

	}
}
