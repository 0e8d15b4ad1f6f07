/*
 * Picks and plays match commentary clips in response to game events. Most subscribed handlers
 * build a VoiceEvent of required, optional and filter tags from the live match state (score,
 * set-piece type, shot mode, ball zone) and pass it to TryToPlay. TryToPlay arbitrates through
 * shared state: m_currentEvent, m_playCoroutine and m_lastVoiceTime decide whether the event plays
 * after a short delay, waits in the single queue slot, cuts off the current clip, or is dropped.
 * playCoroutine calls Play after the delay; Play asks TaggedSoundManager for a clip and plays it
 * on the voice bus. finishCoroutine then clears m_playCoroutine once the clip length has passed,
 * which is what frees the narrator for the next event.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Telvano.TelvanoCore;
using Telvano.TelvanoCore.Audio;
using Telvano.Debugging;
using Telvano.SS.AI;
using Telvano.SS.Ball;

namespace Telvano.SoccerCORE.Audio
{
	// Narrador del partido
	public class NarratorVoice : Singleton<NarratorVoice>
	{
		/// <summary>
		/// Minimum realtime gap, in seconds, before an event with priority 0 or lower may start
		/// while nothing is playing.
		/// </summary>
		public float TIME_BETWEEN_LOW_PRIORITY = 2.5f;

		/// <summary>
		/// A queued event is retried only if its wait for the current clip took less than this many
		/// realtime seconds; otherwise it is dropped.
		/// </summary>
		public float MAX_WAITING_TIME = 2.0f;

		public float VOLUMEN = 2.0f;

		/// <summary>
		/// Non-null from the moment an event is scheduled until finishCoroutine clears it after the
		/// clip ends; TryToPlay treats non-null as "narrator busy".
		/// </summary>
		private Coroutine m_playCoroutine;
		/// <summary>
		/// Holds the single queued event; while non-null, further lower-priority events that would
		/// queue are discarded.
		/// </summary>
		private Coroutine m_waitCoroutine;
		private Coroutine m_finishCoroutine;

		private AudioSource m_audioSrc;

		/// <summary>
		/// Realtime reference for the low-priority gap; set to the scheduled start in TryToPlay and
		/// to the actual start when finishCoroutine begins.
		/// </summary>
		private float m_lastVoiceTime;

		// Evento actual en curso
		private VoiceEvent m_currentEvent;

		// Modo de tutorial
		private bool m_isTutorial;

		/// <summary>
		/// In training no handlers are registered, so the narrator stays silent unless a Configure
		/// method is called later.
		/// </summary>
		void Start()
		{
			if( !SoccerCore.IsTraining )
				SubscribeEvents();
		}

		/// <summary>
		/// The three Add helpers ignore duplicates, so each tag list behaves as a set even when
		/// several builders add the same tag.
		/// </summary>
		private void AddRequired(VoiceEvent evt, string tag)
		{
			if (!evt.requieredTags.Contains(tag))
				evt.requieredTags.Add(tag);
		}

		private void AddOptional(VoiceEvent evt, string tag)
		{
			if (!evt.optionalTags.Contains(tag))
				evt.optionalTags.Add(tag);
		}

		private void AddFilter(VoiceEvent evt, string tag)
		{
			if (!evt.filterTags.Contains(tag))
				evt.filterTags.Add(tag);
		}

		/// <summary>
		/// Tags the score state: exact scorelines and the win/draw/loss type become optional tags
		/// when they match and filter tags when they do not. Example: home 1, away 2 gives Defeat
		/// with a one-goal gap, so GoalToDraw is optional, TwoZero, ZeroZero and GoalToWin-free
		/// filters apply, and with filter set Victory, Draw and Equalizer are excluded. resultType
		/// stays empty when GetResultType returns none of the three listed values.
		/// </summary>
		private void AddCurrentResultTag(VoiceEvent evt, bool requiered = true, bool filter = false)
		{
			string resultType = string.Empty;
			var matchResult = MatchCore.Instance.CurrentResult;

			// Resultado 2 - 0
			if (matchResult.HomeGoals == 2 && matchResult.AwayGoals == 0)
				AddOptional(evt, "TwoZero");
			else
				AddFilter(evt, "TwoZero");

			// Resultado 0 - 0
			if (matchResult.HomeGoals == 0 && matchResult.AwayGoals == 0)
				AddOptional(evt, "ZeroZero");
			else
				AddFilter(evt, "ZeroZero");

			// Resultado con 3 goles o más
			if (matchResult.ToInt() > 2)
				AddOptional(evt, "ScoreBig");
			else
				AddFilter(evt, "ScoreBig");

			// The filter flag only controls the cross-exclusion of the other result types; in a
			// Draw it also makes Equalizer optional.
			switch(MatchCore.Instance.GetResultType())
			{
				case MatchCore.ResultType.Victory:
					resultType = "Victory";
					if (filter)
					{
						AddFilter(evt, "Defeat");
						AddFilter(evt, "Draw");
						AddFilter(evt, "Equalizer");
					}
					break;
				case MatchCore.ResultType.Defeat:
					resultType = "Defeat";
					if (filter)
					{
						AddFilter(evt, "Victory");
						AddFilter(evt, "Draw");
						AddFilter(evt, "Equalizer");
					}
					break;
				case MatchCore.ResultType.Draw:
					resultType = "Draw";
					if (filter)
					{
						AddFilter(evt, "Defeat");
						AddFilter(evt, "Victory");
						AddOptional(evt, "Equalizer");
					}
					break;
			}

			// GoalToDraw stays available only when losing by exactly one goal; a draw instead
			// offers GoalToWin.
			switch(MatchCore.Instance.GetResultType())
			{
				case MatchCore.ResultType.Victory:
					AddFilter(evt, "GoalToDraw");
					break;
				case MatchCore.ResultType.Defeat:
					if (Mathf.Abs(matchResult.AwayGoals - matchResult.HomeGoals) == 1)
						AddOptional(evt, "GoalToDraw");
					else
						AddFilter(evt, "GoalToDraw");
					break;
				case MatchCore.ResultType.Draw:
					AddOptional(evt, "GoalToWin");
					AddFilter(evt, "GoalToDraw");
					break;
			}

			// Required makes the result type mandatory for the clip search (half time, match end);
			// otherwise it only widens the optional pool.
			if (requiered)
				AddRequired(evt, resultType);
			else
				AddOptional(evt, resultType);
		}

		/// <summary>
		/// Uses the current holder, falling back to the last holder; if neither exists, no HeadShot
		/// tag is added either way.
		/// </summary>
		private void AddShootMode(VoiceEvent evt)
		{
			Agent agent = (AIManager.Instance.AgentWithBall != null) ? AIManager.Instance.AgentWithBall : AIManager.Instance.LastAgentWithBall;

			if (agent)
			{
				if (agent.CurrentAgentShootMode == Agent.AgentShootMode.HEAD_SHOOT)
					AddRequired(evt, "HeadShot");
				else
					AddFilter(evt, "HeadShot");
			}
		}

		/// <summary>
		/// The FreeKick and GoalkeeperMinigame branches read AgentWithBall's action point and so
		/// require someone to hold the ball. Only the default branch filters set-piece tags; a
		/// Corner event, for example, does not exclude Penalti clips.
		/// </summary>
		private void AddSequenceType(VoiceEvent evt)
		{
			switch(SequenceMNG.Instance.SequenceType)
			{
				case SCTypes.SequenceType.Corner:
					AddRequired(evt, "Corner");
					break;
				case SCTypes.SequenceType.Counter:
					AddRequired(evt, "Counter");
					break;
				case SCTypes.SequenceType.FreeKick:
					AddRequired(evt, "Freekick");
					// Si se va a tirar
					if (AIManager.Instance.AgentWithBall.CurrentActionPoint.AllowShoot)
						AddOptional(evt, "GoalChance");
					else
						AddOptional(evt, "ActionPoint");
					break;
				case SCTypes.SequenceType.Penalty:
					AddRequired(evt, "Penalti");
					break;
				case SCTypes.SequenceType.GoalkeeperMinigame:
					if (AIManager.Instance.AgentWithBall.CurrentActionPoint.ShootType == ActionPoint.ShotType.PENALTY)
						AddRequired(evt, "Penalti");
					else
						AddRequired(evt, "Freekick");
					break;
				default:
					AddFilter(evt, "Corner");
					AddFilter(evt, "Counter");
					AddFilter(evt, "Freekick");
					AddFilter(evt, "Penalti");
					break;
			}
		}

		/// <summary>
		/// Ball z picks the zone tags to exclude. Example: z = 20 filters BoxZone and BackZone; z =
		/// 35 filters BackZone and MediumZone. For 10 ≤ z ≤ 15 or z exactly -15 no branch matches
		/// and no zone is filtered.
		/// </summary>
		private void AddBallPositionFieldZone(VoiceEvent evt)
		{
			// Zonas
			float z_ballPos;
			Vector3 ballPos = BallController.Instance.CurrentBallPosition();
			z_ballPos = ballPos.z;

			float x_ballPos = BallController.Instance.CurrentBallPosition().x;

			// Rival
			if (z_ballPos > 30)
			{
				AddFilter(evt, "BackZone");
				AddFilter(evt, "MediumZone");
			}
			else if (z_ballPos > 15)
			{
				AddFilter(evt, "BoxZone");
				AddFilter(evt, "BackZone");
			}
			// Tuya
			else if (z_ballPos < -15)
			{
				AddFilter(evt, "NearZone");
				AddFilter(evt, "BoxZone");
				AddFilter(evt, "MediumZone");
			}
			else if (z_ballPos > -15 && z_ballPos < 10)
			{
				AddFilter(evt, "BackZone");
				AddFilter(evt, "NearZone");
				AddFilter(evt, "BoxZone");
			}

			// Bandas
			if (Mathf.Abs(x_ballPos) < 15)
				AddFilter(evt, "BandsZone");
		}

		/// <summary>
		/// Same zone rules as AddBallPositionFieldZone, but on the midpoint of the path end and the
		/// final ball position. Example: path end z = 20 and final z = 40 average to 30, which is
		/// not above 30, so BoxZone and BackZone are filtered.
		/// </summary>
		private void AddPathEndFieldZone(VoiceEvent evt)
		{
			// Zonas
			float z_ballPos = BallController.Instance.PathEndPoint.z;
			float x_ballPos = BallController.Instance.PathEndPoint.x;

			z_ballPos = (z_ballPos + BallController.Instance.FinalBallPosition.z) * 0.5f;
			x_ballPos = (x_ballPos + BallController.Instance.FinalBallPosition.x) * 0.5f;

			// Rival
			if (z_ballPos > 30)
			{
				AddFilter(evt, "BackZone");
				AddFilter(evt, "MediumZone");
			}
			else if (z_ballPos > 15)
			{
				AddFilter(evt, "BoxZone");
				AddFilter(evt, "BackZone");
			}
			// Tuya
			else if (z_ballPos < -15)
			{
				AddFilter(evt, "NearZone");
				AddFilter(evt, "BoxZone");
				AddFilter(evt, "MediumZone");
			}
			else if (z_ballPos > -15 && z_ballPos < 10)
			{
				AddFilter(evt, "BackZone");
				AddFilter(evt, "NearZone");
				AddFilter(evt, "BoxZone");
			}

			// Bandas
			if (Mathf.Abs(x_ballPos) < 15)
				AddFilter(evt, "BandsZone");
		}

		private void SubscribeEvents()
		{
			SCEvents.Subscribe(SCEvents.SCEventTypes.BallGoal, OnGoal);
			SCEvents.Subscribe(SCEvents.SCEventTypes.BallOut, OnOut);
			SCEvents.Subscribe(SCEvents.SCEventTypes.Offside, OnOffside);
			SCEvents.Subscribe(SCEvents.SCEventTypes.PlaySequenceFailed, OnPlaySequenceFail);
			SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, OnSequenceLoaded);
			SCEvents.Subscribe(SCEvents.SCEventTypes.GoalkeeperCatch, OnGoalkeeperCatch);
			SCEvents.Subscribe(SCEvents.SCEventTypes.AgentControl, OnAgentControl);
			SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceVictory, OnPlaySequenceVictory);
			SCEvents.Subscribe(SCEvents.SCEventTypes.BallCollidedPost, OnBallPost);
			SCEvents.Subscribe(SCEvents.SCEventTypes.BallCollidedGoalkeeper, OnGoalkeeperClear);
			SCEvents.Subscribe(SCEvents.SCEventTypes.BallLaunched, OnBallLaunched);
			SCEvents.Subscribe(SCEvents.SCEventTypes.AgentInterceptionKick, OnAgentInterceptionKick);

			SCEvents.Subscribe(SCEvents.SCEventTypes.ExecuteActionPoint, OnActionPoint);

			SCEvents.Subscribe(SCEvents.SCEventTypes.LaunchRetry, OnRetry);

			SCEvents.Subscribe(SCEvents.SCEventTypes.MatchStart, OnMatchBegin);
			SCEvents.Subscribe(SCEvents.SCEventTypes.MatchHalfTime, OnHalfTime);
			SCEvents.Subscribe(SCEvents.SCEventTypes.MatchEnd, OnMatchEnd);
		}

		/// <summary>
		/// Replaces the full registration with six events only (start, goal, out, keeper catch and
		/// clear, post), so set-piece, control and pass commentary is silenced.
		/// </summary>
		public void ConfigureTutorialMode()
		{
			UnsubscribeEvents();

			SCEvents.Subscribe(SCEvents.SCEventTypes.MatchStart, OnMatchBegin);
			SCEvents.Subscribe(SCEvents.SCEventTypes.BallCollidedPost, OnBallPost);
			SCEvents.Subscribe(SCEvents.SCEventTypes.BallCollidedGoalkeeper, OnGoalkeeperClear);
			SCEvents.Subscribe(SCEvents.SCEventTypes.BallGoal, OnGoal);
			SCEvents.Subscribe(SCEvents.SCEventTypes.GoalkeeperCatch, OnGoalkeeperCatch);
			SCEvents.Subscribe(SCEvents.SCEventTypes.BallOut, OnOut);

			m_isTutorial = true;
		}

		/// <summary>
		/// Clears whatever set Start or tutorial mode registered before registering the full set
		/// again.
		/// </summary>
		public void ConfigureMatchMode()
		{
			UnsubscribeEvents();
			SubscribeEvents();

			m_isTutorial = false;
		}

		private void OnDestroy()
		{
			UnsubscribeEvents();
		}

		public void UnsubscribeEvents()
		{
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallGoal, OnGoal);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallOut, OnOut);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.Offside, OnOffside);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.PlaySequenceFailed, OnPlaySequenceFail);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.SequenceLoaded, OnSequenceLoaded);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.GoalkeeperCatch, OnGoalkeeperCatch);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.AgentControl, OnAgentControl);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.SequenceVictory, OnPlaySequenceVictory);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallCollidedPost, OnBallPost);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallCollidedGoalkeeper, OnGoalkeeperClear);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallLaunched, OnBallLaunched);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.AgentInterceptionKick, OnAgentInterceptionKick);

			SCEvents.Unsubscribe(SCEvents.SCEventTypes.ExecuteActionPoint, OnActionPoint);

			SCEvents.Unsubscribe(SCEvents.SCEventTypes.LaunchRetry, OnRetry);
			
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.MatchStart, OnMatchBegin);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.MatchHalfTime, OnHalfTime);
			SCEvents.Unsubscribe(SCEvents.SCEventTypes.MatchEnd, OnMatchEnd);
		}

		/// <summary>
		/// StopAllCoroutines also cancels the wait, finish and post-delay coroutines; dropping the
		/// current event to priority -1 lets any event with priority 0 or higher queue over it.
		/// </summary>
		private void OnRetry()
		{
			StopAllCoroutines();

			m_playCoroutine = null;
			// Throws if no event has played yet, because m_currentEvent is still null.
			m_currentEvent.priority = -1;
		}

		private void OnMatchBegin()
		{
			VoiceEvent voiceEvent = new VoiceEvent();
			voiceEvent.source = SCEvents.SCEventTypes.MatchStart;

			AddRequired(voiceEvent, "MatchBegin");

			TryToPlay(voiceEvent, 0.1f);
		}

		private void OnHalfTime()
		{
			VoiceEvent voiceEvent = new VoiceEvent();

			AddRequired(voiceEvent, "MatchHalf");

			voiceEvent.source = SCEvents.SCEventTypes.MatchHalfTime;

			AddCurrentResultTag(voiceEvent, true, false);

			TryToPlay(voiceEvent, 0.1f);
		}

		private void OnMatchEnd()
		{
			// Priority 10 is the only value in these handlers that reaches the interrupt path in
			// TryToPlay.
			VoiceEvent voiceEvent = new VoiceEvent(10);
			AddRequired(voiceEvent, "MatchEnd");

			voiceEvent.source = SCEvents.SCEventTypes.MatchEnd;

			AddCurrentResultTag(voiceEvent, true, false);

			TryToPlay(voiceEvent, 0.1f);
		}

		/// <summary>
		/// Records how far OnActionPoint or OnAgentControl got before a NullReferenceException, so
		/// the crash log shows which access failed.
		/// </summary>
		private int debugNullFlag=-1;

		private void OnActionPoint()
		{
			try
			{
				debugNullFlag = 0;

				// Only about half of action points are narrated, which keeps frequent events from
				// flooding the voice bus.
				if ( UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f)
				{
					debugNullFlag = 1;
					ActionPoint agentPoint = AIManager.Instance.AgentWithBall.CurrentActionPoint;

					if (agentPoint!=null) { 

						VoiceEvent voiceEvent = new VoiceEvent();
						voiceEvent.source = SCEvents.SCEventTypes.ExecuteActionPoint;
						debugNullFlag = 2;
						// Si se va a tirar
						if (agentPoint.AllowShoot)
						{
							debugNullFlag = 3;
							AddRequired(voiceEvent, "GoalChance");
							AddShootMode(voiceEvent);
							AddSequenceType(voiceEvent);
						}
						else
						{
							debugNullFlag = 4;
							AddRequired(voiceEvent, "ActionPoint");
						}

						// Resultado de partido
						debugNullFlag = 5;
						AddCurrentResultTag(voiceEvent, requiered: false, filter: true);

						// Posición del balón
						AddBallPositionFieldZone(voiceEvent);

						TryToPlay(voiceEvent, 0.1f);

						
					}
				}
			}
			catch (NullReferenceException nullRefException)
			{
				SSHeroCrashlytics.Log(nullRefException, "[Excepcion en NarratorVoice OnActionPoint]: \n\n[STATUS]: \n", debugNullFlag);
			}
		}

		private void OnGoal()
		{
			// In tutorial mode a GoalCinematic goal gets no commentary; outside it the same mode
			// selects GoalRival clips instead of Goal.
			if ((SoccerCore.SequenceMode == SoccerCore.SCSequenceType.GoalCinematic) && m_isTutorial)
				return;

			VoiceEvent voiceEvent = new VoiceEvent(5);
			voiceEvent.source = SCEvents.SCEventTypes.BallGoal;

			if (SoccerCore.SequenceMode == SoccerCore.SCSequenceType.GoalCinematic)
				AddRequired(voiceEvent, "GoalRival");
			else
				AddRequired(voiceEvent, "Goal");

			// Resultado de partido
			AddCurrentResultTag(voiceEvent, false, true);

			TryToPlay(voiceEvent, 0.1f);
		}

		private void OnOut()
		{
			VoiceEvent voiceEvent = new VoiceEvent(5);
			voiceEvent.source = SCEvents.SCEventTypes.BallOut;

			AddRequired(voiceEvent, "ExclamationBad");
			AddRequired(voiceEvent, "Out");

			TryToPlay(voiceEvent, 0.1f);
		}

		private void OnAgentControl()
		{
			try
			{
				debugNullFlag = 0;
				// Same coin flip as OnActionPoint; the try block covers AgentWithBall being null
				// when control fires.
				if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f)
				{
					VoiceEvent voiceEvent = new VoiceEvent();
					voiceEvent.source = SCEvents.SCEventTypes.AgentControl;
					debugNullFlag = 1;
					if (AIManager.Instance.AgentWithBall.IsAttacker)
					{
						debugNullFlag = 2;
						AddRequired(voiceEvent, "Control");
						AddFilter(voiceEvent, "Defender");
					}
					else
					{
						debugNullFlag = 3;
						AddRequired(voiceEvent, "Defender");
					}
					debugNullFlag = 4;
					// Excludes long clips and headers so a frequent control event stays short.
					AddFilter(voiceEvent, "LongPhrase");
					AddFilter(voiceEvent, "HeadShot");

					// Posición del balón
					AddBallPositionFieldZone(voiceEvent);

					TryToPlay(voiceEvent, 0.1f);
				}

			}
			catch (NullReferenceException nullRefException)
			{
				SSHeroCrashlytics.Log(nullRefException, "[Excepcion en NarratorVoice OnAgentControl]: \n\n[STATUS]: \n", debugNullFlag);
			}
		}

		private void OnAgentInterceptionKick()
		{
			VoiceEvent voiceEvent = new VoiceEvent();
			voiceEvent.source = SCEvents.SCEventTypes.AgentInterceptionKick;

			// Unlike OnAgentControl this reads AgentWithBall without a guard, so it relies on a
			// holder existing at interception time.
			if (AIManager.Instance.AgentWithBall.IsAttacker)
			{
				AddRequired(voiceEvent, "Control");
				AddFilter(voiceEvent, "Defender");
			}
			else
			{
				AddRequired(voiceEvent, "Defender");
				AddRequired(voiceEvent, "Clear");
			}

			AddShootMode(voiceEvent);

			// Posición del balón
			AddBallPositionFieldZone(voiceEvent);

			TryToPlay(voiceEvent, 0.1f);
		}

		private void OnBallLaunched()
		{
			VoiceEvent voiceEvent = new VoiceEvent();
			voiceEvent.source = SCEvents.SCEventTypes.BallLaunched;

			switch (BallController.Instance.SwipeMode)
			{
				case SwipeMode.Shoot:
					AddRequired(voiceEvent, "Shots");
					break;
				case SwipeMode.MoveBall:
					AddRequired(voiceEvent, "Pass");
					// Priority -1 means a pass never bypasses the low-priority gap and can never
					// outrank an event already playing.
					voiceEvent.priority = -1;
					break;
				case SwipeMode.Pass:
					AddRequired(voiceEvent, "Pass");
					voiceEvent.priority = -1;
					break;
			}

			AddShootMode(voiceEvent);

			AddFilter(voiceEvent, "LongPhrase");

			// Último agente que ha expulsado el balón
			Agent agent = (AIManager.Instance.AgentWithBall != null) ? AIManager.Instance.AgentWithBall : AIManager.Instance.LastAgentWithBall;

			ActionPoint agentPoint = null;
			if (agent)
			{
				agentPoint = agent.CurrentActionPoint;

				// Crossing-pass clips are excluded unless the kicker's action point is a crossing
				// pass; with no agent or no point, they stay allowed.
				if (agentPoint!=null && agent.CurrentActionPoint.ShootType != ActionPoint.ShotType.CROSSING_PASS)
					AddFilter(voiceEvent, "CrossingPass");
			
			}
			
			// Filtro por zonas
			AddPathEndFieldZone(voiceEvent);

			TryToPlay(voiceEvent, 0.1f);
		}

		private void OnGoalkeeperCatch()
		{
			// Si no ha sido gol
			if (!BallController.Instance.IsDone)
			{
				VoiceEvent voiceEvent = new VoiceEvent(5);
				voiceEvent.source = SCEvents.SCEventTypes.GoalkeeperCatch;
				AddRequired(voiceEvent, "GoalkeeperBlock");

				// NONE adds ExclamationBad and the two listed shot types add ExclamationGood; any
				// other value adds neither.
				switch (BallController.Instance.GoalShoot)
				{
					case BallController.GoalShootType.NONE:
						AddRequired(voiceEvent, "ExclamationBad");
						break;
					case BallController.GoalShootType.ACCURATE_SHOT:
						AddRequired(voiceEvent, "ExclamationGood");
						break;
					case BallController.GoalShootType.TOP_CORNER_SHOT:
						AddRequired(voiceEvent, "ExclamationGood");
						break;
				}

				TryToPlay(voiceEvent, 0.1f);
			}
		}

		private void OnGoalkeeperClear()
		{
			// Si no ha sido gol
			if (!BallController.Instance.IsDone)
			{
				VoiceEvent voiceEvent = new VoiceEvent(5);
				voiceEvent.source = SCEvents.SCEventTypes.BallCollidedGoalkeeper;
				AddRequired(voiceEvent, "GoalkeeperBlock");
				AddRequired(voiceEvent, "ExclamationGood");

				TryToPlay(voiceEvent, 0.1f);
			}
		}

		private void OnBallPost()
		{
			StartCoroutine(OnBallPostCoroutine());
		}

		/// <summary>
		/// The 0.5 s realtime delay lets the shot resolve before IsDone is checked, the same test
		/// the keeper handlers apply immediately.
		/// </summary>
		IEnumerator OnBallPostCoroutine()
		{
			yield return new WaitForSecondsRealtime(0.5f);
			if (!BallController.Instance.IsDone)
			{
				VoiceEvent voiceEvent = new VoiceEvent();
				voiceEvent.source = SCEvents.SCEventTypes.BallCollidedPost;
				AddRequired(voiceEvent, "Post");

				TryToPlay(voiceEvent, 0.1f);
			}
		}

		private void OnPlaySequenceVictory()
		{
		}

		private void OnSequenceLoaded()
		{
			// Drops any queued event so stale commentary cannot play after the new sequence
			// starts.
			if (m_waitCoroutine != null)
				StopCoroutine(m_waitCoroutine);
			m_waitCoroutine = null;

			// Lowering the current event to 0 lets this priority 9 event, or any positive one,
			// queue behind it.
			if (m_currentEvent != null)
				m_currentEvent.priority = 0;

			VoiceEvent voiceEvent = new VoiceEvent(9);
			voiceEvent.source = SCEvents.SCEventTypes.SequenceLoaded;

			AddRequired(voiceEvent, "SequenceBegin");

			AddSequenceType(voiceEvent);

			// Resultado de partido
			AddCurrentResultTag(voiceEvent, false, true);

			// Posición del balón
			AddBallPositionFieldZone(voiceEvent);

			// A one-second lead delay before the sequence intro plays.
			TryToPlay(voiceEvent, 1f);
		}

		private void OnPlaySequenceFail()
		{
		}

		private void OnOffside()
		{
			VoiceEvent voiceEvent = new VoiceEvent(5);
			voiceEvent.source = SCEvents.SCEventTypes.Offside;

			AddRequired(voiceEvent, "Offside");

			TryToPlay(voiceEvent, 0.1f);
		}

		/// <summary>
		/// Logs the event source, then required tags prefixed "+" and filter tags prefixed "-";
		/// optional tags are not logged.
		/// </summary>
		private void debug(VoiceEvent evt)
		{
			Debugger.Log("NARRATOR", "VOICE EVENT: " + evt.source);

			string tags = string.Empty;
			int i = 0;
			foreach (string var in evt.requieredTags)
			{
				if (i > 0)
					tags += ", ";
				tags += var;
				i++;
			}
			Debugger.Log("NARRATOR", "+" + tags);

			tags = string.Empty;
			i = 0;
			foreach (string var in evt.filterTags)
			{
				if (i > 0)
					tags += ", ";
				tags += var;
				i++;
			}
			Debugger.Log("NARRATOR", "-" + tags);
		}

		/// <summary>
		/// First gate: an event from the same source as the current one is ignored unless it has
		/// priority 10 or more. When idle, a positive priority plays at once; priority 0 or lower
		/// needs the gap. Example: last voice at 10.1 s, a pass at 12 s is dropped (1.9 &lt; 2.5),
		/// one at 13 s plays. When busy, a higher priority queues, and 10 or more interrupts.
		/// </summary>
		public void TryToPlay(VoiceEvent evt, float time = 0.1f)
		{
			// Si no hay evento actual o el evento nuevo es de máxima prioridad o desde otra fuente 
			if (m_currentEvent == null || evt.priority >= 10 || evt.source != m_currentEvent.source)
			{
				// Si no hay corrutina actual
				if (m_playCoroutine == null)
				{
					// Si es alta prioridad
					if (evt.priority > 00 || Time.unscaledTime - m_lastVoiceTime > TIME_BETWEEN_LOW_PRIORITY)
					{
						// Counting from the scheduled start, delay included, keeps a low-priority
						// event from slipping in during the delay before playback.
						m_lastVoiceTime = Time.unscaledTime + time;

						debug(evt);
						m_currentEvent = evt;

						m_playCoroutine = StartCoroutine(playCoroutine(evt, time));
					}
				}
				else // Si hay corrutina actual
				{
					// Si el evento tiene mejor prioridad que el evento actual o más prioridad
					if (evt.priority > m_currentEvent.priority || evt.priority >= 10)
					{
						// Cortamos evento actual y reproducimos el nuevo
						if (evt.priority >= 10)
						{
							Debugger.Log("NARRATOR", "WAITING");
							debug(evt);
							// Interrupting stops the voice bus and every coroutine, including
							// finish and wait, then restarts with a fixed 0.33 s delay;
							// m_currentEvent is not replaced here.
							SoundSystem.Instance.StopMainAudioSource(SoundBus.Voice);
							StopAllCoroutines();
							m_playCoroutine = StartCoroutine(playCoroutine(evt, 0.33f));
						}
						else // Lo ponemos en cola de espera
						{
							if (m_waitCoroutine == null)
								m_waitCoroutine = StartCoroutine(waitCoroutine(evt));
						}
					}
				}
			}
		}

		/// <summary>
		/// Polls every frame until finishCoroutine clears m_playCoroutine, then re-enters
		/// TryToPlay, so the retry faces all the normal gates again.
		/// </summary>
		private IEnumerator waitCoroutine(VoiceEvent evt)
		{
			float time = Time.unscaledTime;
			while(m_playCoroutine != null)
			{
				yield return 1;
			}
			m_waitCoroutine = null;
			if (Time.unscaledTime - time < MAX_WAITING_TIME)
				TryToPlay(evt, 0.2f);
		}

		private IEnumerator playCoroutine(VoiceEvent evt, float time)
		{
			yield return new WaitForSecondsRealtime(time);

			Play(evt);
		}

		private IEnumerator finishCoroutine(VoiceEvent evt, float time)
		{
			// Equivalent to setting m_lastVoiceTime to the current time; it runs on
			// StartCoroutine, i.e. when Play begins the clip, so the gap counts from clip start.
			m_lastVoiceTime += Time.unscaledTime - m_lastVoiceTime;
			yield return new WaitForSecondsRealtime(time);

			// Clearing this after the clip length is what marks the narrator idle for TryToPlay
			// and waitCoroutine.
			m_playCoroutine = null;
			m_finishCoroutine = null;
		}

		/// <summary>
		/// Adds global filters first (injuries, team changes, throw-ins and similar), plus
		/// LastCompetitionMatch and Tutorial unless the match is a final or a tutorial, and
		/// LateGame as optional only after minute 80.
		/// </summary>
		private void Play(VoiceEvent evt)
		{
			float volumen = 1.0f;

			AddFilter(evt, "Injury");
			AddFilter(evt, "OldTeam");
			AddFilter(evt, "NewTeam");

			AddFilter(evt, "GoalkeeperInit");

			AddFilter(evt, "ThrowIn");

			AddFilter(evt, "LastSeasonMatch");

			if (!MatchCore.Instance.IsFinal)
				AddFilter(evt, "LastCompetitionMatch");

			if (!MatchCore.Instance.IsTutorial)
				AddFilter(evt, "Tutorial");

			if (MatchCore.Instance.Minute > 80)
				AddOptional(evt, "LateGame");
			else
				AddFilter(evt, "LateGame");

			AddFilter(evt, "Substitute");

			AudioClip clip = null;

			// The integer Range returns 0–9, so values 6–9 give a 40% chance of searching with
			// required and optional tags together.
			if (UnityEngine.Random.Range(0, 10) > 5)
			{
				string[] optionals = evt.requieredTags.Concat(evt.optionalTags).ToArray();
				clip = TaggedSoundManager.Instance.GetRandomSoundByTags(SoundBus.Voice, optionals, evt.filterTags.ToArray());
			}

			// Falls back to required tags only when the wider search was skipped or found nothing.
			if (clip == null)
				clip = TaggedSoundManager.Instance.GetRandomSoundByTags(SoundBus.Voice, evt.requieredTags.ToArray(), evt.filterTags.ToArray());
					
			if (clip != null)
			{

				Debugger.Log("NARRATOR", clip.name);

				SoundSystem.Instance.PlaySound(SoundBus.Voice, clip, false, 1.0f);

				m_finishCoroutine = StartCoroutine(finishCoroutine(evt, clip.length));
			}
			else
			{
				// With no clip, a zero-length finish still frees m_playCoroutine so the narrator
				// does not stay busy.
				m_finishCoroutine = StartCoroutine(finishCoroutine(evt, 0));
			}
		}
	}

	/// <summary>
	/// Tag query for one commentary line. requieredTags and optionalTags feed the search tags,
	/// filterTags the exclusions.
	/// </summary>
	public class VoiceEvent
	{
		/// <summary>
		/// Defaults to 0. Above 0 bypasses the low-priority gap, 10 or more interrupts playback,
		/// and negative values lose to every other event.
		/// </summary>
		public int priority;
		public SCEvents.SCEventTypes source;
		
		public List<string> requieredTags = new List<string>();
		public List<string> optionalTags = new List<string>();

		public List<string> filterTags = new List<string>();

		public VoiceEvent(int p = 0)
		{
			priority = p;
		}
	}
}
