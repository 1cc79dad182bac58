/*
 * Runs scripted tutorial guides that react to GuideCondition events from the game. InitGuideData
 * fills m_objGuidesData with a Guide for each tutorial whose stored fresh step is still below a
 * threshold, and each Guide holds an ordered list of Step objects built by the BuildGuide_*Data
 * methods. The public OnEvent first passes each event to the guide at the head of
 * m_queActiveGuides, then checks the other guides' start conditions and queues the eligible ones,
 * then activates the head. A Guide moves through its steps with StepOver; a Step starts on its
 * startCondition, shows a dialog or an award popup, and finishes on its finishCondition, reporting
 * progress through EditFresh and EditLostPoint requests whose replies feed the finish event back
 * into GuideSystem.OnEvent. Finished guides are removed from the dictionary, which is what
 * IsGuideComplete tests, and InitGuideData must run before OnEvent accepts events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Steps, guides and network callbacks all reach the one shared instance through
/// GuideSystem.Instance, so a finish event raised from a reply or a dialog callback goes through
/// the same dispatch as an event from the game.
/// </summary>
public class GuideSystem : Singleton<GuideSystem>
{
	public class Event
	{
		public GuideCondition condition;
    public IUIWrapper wrapper;
    public bool processed;
	}

	/// <summary>
	/// One tutorial beat. The speaker fields the builders set (strId, leftPerson, rightPerson,
	/// leftName, rightName) come from Dialogue, and the Step itself is handed to StepDialog.Init
	/// when its dialog appears. A step belongs to the Guide passed to its constructor and reads and
	/// writes that guide's ID, step limits and control queue.
	/// </summary>
	public class Step : Dialogue
	{
		/// <summary>
		/// 1-based number written by the builders from a post-incremented stepCount; it is compared
		/// with the stored fresh step and used to build the "guideID_step" strings sent to
		/// EditFresh. It differs from list index + 1 where a builder increments stepCount an extra
		/// time, as in guides 3, 6 and 7.
		/// </summary>
		public int n32Step;

    /// <summary>
    /// When set, the first finish event sends EditFresh with n32Step + 1 and leaves the step
    /// running; only a successful reply lets it finish. Example: guide "2" step 9 sends "2_10".
    /// </summary>
    public bool bEditPoint;

		/// <summary>
		/// Path of the guide dialog prefab given to CreateDialogGuideBox. Null means no dialog:
		/// Start then enables control at once, and Stop has nothing to destroy.
		/// </summary>
		public string opDialog;
		
		/// <summary>
		/// When set and a wrapper is present, Start takes one entry from the parent's
		/// m_queUIControllList and passes it to the wrapper's Control, so each such step uses up
		/// one queued target.
		/// </summary>
		public bool bControlUIWrapper;

		/// <summary>
		/// Optional award description with the keys Cards, Card_Merger, Runes and Coins. A non-null
		/// value makes Start show the BonusShow popup and return before the controlParam, dialog
		/// and finish-condition logic.
		/// </summary>
		public JsonData localAwards;
    /// <summary>
    /// Passed to the wrapper's Control when the step starts, only on the path without localAwards
    /// and only when a wrapper came with the event.
    /// </summary>
    public string controlParam;

		/// <summary>
		/// None makes the step start inside Enter as soon as StepOver reaches it; any other value
		/// leaves the step waiting until OnEvent receives exactly that condition.
		/// </summary>
		public GuideCondition startCondition;
		/// <summary>
		/// Only this condition can end a running step. None makes Start call Stop right away, so
		/// Enter reports Finish and StepOver moves on in the same call.
		/// </summary>
		public GuideCondition finishCondition = GuideCondition.Tap;

		/// <summary>
		/// -1 means nothing is reported; any other value is sent as LostPoint to EditLostPoint when
		/// the step stops. Example: guide "1" step 7 sends "4".
		/// </summary>
		public int n32LastPoint = -1;

		/// <summary>
		/// Wrapper received when the step started; Stop resumes and clears it, and the EditFresh
		/// and popup callbacks pass it back into GuideSystem.OnEvent together with the finish
		/// condition.
		/// </summary>
		private IUIWrapper uiWrapper;

    /// <summary>
    /// Pauses the wrapper in Start; Stop tests this same flag to resume it, so the pause is lifted
    /// when the step stops.
    /// </summary>
    public bool bPauseUIonStart;
    public bool bResumeUIonFInish;

		/// <summary>
		/// True from Start until Stop. Enter and OnEvent read it right after calling Start to learn
		/// whether the step has already stopped, and the dialog callback reads it to drop a dialog
		/// that arrives late.
		/// </summary>
		private bool m_bActive;

    /// <summary>
    /// Set by a successful award reply so that the re-raised finish event skips the EditFresh
    /// request and goes on to finish the step.
    /// </summary>
    private bool m_bAwardReceived;

		/// <summary>
		/// Owning guide; supplies m_strGuideID for the server strings, m_LogicFinish and m_StepMax
		/// for the final report, and the shared control queue.
		/// </summary>
		private GuideSystem.Guide m_pobjParent;

		/// <summary>
		/// Instance created for opDialog; Stop destroys it and sets the field back to null.
		/// </summary>
		private GameObject m_objDialog;

		/// <summary>
		/// The parent must be the guide this step is added to, because every request string and
		/// queue operation goes through it.
		/// </summary>
		public Step(GuideSystem.Guide parent)
		{
			m_pobjParent = parent;
		}

		/// <summary>
		/// Called by StepOver on the step it has just moved to, with the event that caused the
		/// move. Returns None when the step must wait for its start condition, Active when it
		/// started and now waits for finishCondition, and Finish when Start already stopped it,
		/// which makes StepOver advance again. Example: guide "1" is triggered by EnterMainUI and
		/// its first step's startCondition is EnterMainUI, so that step starts in the same call.
		/// </summary>
		public GuideSystem.Result Enter(GuideCondition condition, IUIWrapper wrapper)
		{
			if (startCondition == GuideCondition.None || startCondition == condition)
			{
				this.Start(wrapper);
				if (!m_bActive)
				{
					return GuideSystem.Result.Finish;
				}
				return GuideSystem.Result.Active;
			}
			else
			{
				return GuideSystem.Result.None;
			}
		}

		/// <summary>
		/// Handles events for the guide's current step. While waiting to start it needs an exact
		/// match with startCondition, because a None start would already have begun in Enter. While
		/// running it reacts only to finishCondition, and two server checks may return None with a
		/// request in flight; their replies re-raise finishCondition through GuideSystem.OnEvent,
		/// which lands here again.
		/// </summary>
		public GuideSystem.Result OnEvent(GuideCondition condition, IUIWrapper wrapper)
		{
			if (!m_bActive)
			{
				if (condition != startCondition)
				{
					return GuideSystem.Result.None;
				}
				this.Start(wrapper);
				if (!m_bActive)
				{
					return GuideSystem.Result.Finish;
				}
				return GuideSystem.Result.Active;
			}
			else
			{
				// Any other event is ignored while the step runs, for example a Tap while the step
				// waits for EnterMapUI.
				if (condition != this.finishCondition)
				{
					return GuideSystem.Result.None;
				}
		
        if(this.bEditPoint && !m_bAwardReceived)
        {
          // Sends the request only while the stored fresh step is not past this step, except for
          // guide "5" step 3 and while GameClient's m_bGuideStepSimulate is set; those cases fall
          // through to the next check and can finish normally. Example: guide "3" numbers its edit
          // step 5, so a stored step of 5 or less sends "3_6".
          if(UserData.Instance.Info.GetFreshStep(m_pobjParent.m_strGuideID) <= this.n32Step && !(m_pobjParent.m_strGuideID == "5" && n32Step == 3) && !GameClient.Instance.m_bGuideStepSimulate)
          {
            WWWForm form = new WWWForm();
            form.AddField("FreshStep", m_pobjParent.m_strGuideID +"_"+ (n32Step + 1));
            HttpClient.Instance.Request("user.php?do=EditFresh",form,OnAckEditFreshForAward);

            UISystem.Instance.ShowLoading(null);
            // None keeps this step current and running behind the loading indicator;
            // OnAckEditFreshForAward hides it and re-raises the finish event.
            return GuideSystem.Result.None;
          }
        }

        // Second check: when this step's number equals the guide's m_LogicFinish and the stored
        // step is still below m_StepMax, m_StepMax is reported before the step may finish.
        // Example: guide "2" has m_LogicFinish 16 and m_StepMax 17, so finishing its step 16 sends
        // "2_17"; guide "9" sends "9_9" from its step 9.
        if (m_pobjParent.m_LogicFinish == n32Step && UserData.Instance.Info.GetFreshStep(m_pobjParent.m_strGuideID) < m_pobjParent.m_StepMax)
        {
          UISystem.Instance.ShowLoading(null);
          WWWForm form = new WWWForm();
          form.AddField("FreshStep", m_pobjParent.m_strGuideID + "_" + m_pobjParent.m_StepMax);
          // On success the reply stores m_StepMax locally and re-raises finishCondition with the
          // stored wrapper, which runs this method again.
          HttpClient.Instance.Request("user.php?do=EditFresh", form, (Response res) =>
          {
            UISystem.Instance.OnLoadOK(null);

            // A failed reply leaves the step running with nothing re-raised, so the next finish
            // event sends the same request again.
            if (!res.Success)
              return;

            this.ChangeFreshStep(m_pobjParent.m_StepMax);   
            GuideSystem.Instance.OnEvent(finishCondition, uiWrapper);
          });

          return GuideSystem.Result.None;
        }

				// Stop runs before Finish is returned, so the step is inactive and its dialog is
				// gone by the time Guide.OnEvent calls StepOver.
				this.Stop();

				return GuideSystem.Result.Finish;
			}
		}

    /// <summary>
    /// Reply to the bEditPoint request. On success it marks the award received, stores n32Step + 1
    /// locally, queues "UserCard_" and "UserRune_" entries for the IDs in the reply onto the
    /// parent's control queue, and re-raises finishCondition so OnEvent now gets past the award
    /// check. Example: a Cards value of "12_40" queues "UserCard_12" and then "UserCard_40".
    /// </summary>
    private void OnAckEditFreshForAward(Response res)
    {      
      UISystem.Instance.OnLoadOK(null);

      // On failure only the loading indicator is hidden; m_bAwardReceived stays false, so the next
      // finish event repeats the request.
      if(!res.Success)
        return;

      m_bAwardReceived = true;
      ChangeFreshStep(n32Step+1);

      if (res.Data.Contains("Cards"))
      {
        // The value holds underscore-separated IDs; a value without '_' yields a single entry.
        string[] cardIDs = res.Data["Cards"].ToString().Split('_');
        for (int i = 0; i < cardIDs.Length; ++i)
          m_pobjParent.m_queUIControllList.Enqueue("UserCard_" + cardIDs[i]);
      }

      if (res.Data.Contains("Runes"))
      {
        string[] runeIDs = res.Data["Runes"].ToString().Split('_');
        for (int i = 0; i < runeIDs.Length; ++i)
          m_pobjParent.m_queUIControllList.Enqueue("UserRune_" + runeIDs[i]);
      }

      if (res.Data.Contains("Coins"))
      {
      }

      // Goes through GuideSystem rather than this object so that the guide's step index and the
      // active-guide queue also advance.
      GuideSystem.Instance.OnEvent(finishCondition, uiWrapper);
    }

		/// <summary>
		/// Makes the step current: records the wrapper, optionally pauses it, then takes one of two
		/// paths. With localAwards it fills and shows the BonusShow popup and returns; otherwise it
		/// applies controlParam, feeds one queued control entry, creates the dialog or enables
		/// control, and stops at once when finishCondition is None. m_bActive is set first so that
		/// a Stop reached from inside this method leaves the step inactive.
		/// </summary>
		private void Start(IUIWrapper wrapper)
		{
			m_bActive = true;
			uiWrapper = wrapper;

			if (bPauseUIonStart && uiWrapper != null)
			{
				uiWrapper.Pause();
			}

			if (localAwards != null)
			{
        bool bGetNextAward = false;

        // Awards become control targets only when the queue is empty here, so entries already
        // queued, for example by the EditFresh award reply, are used instead and the local awards
        // are only displayed.
        if (m_pobjParent.m_queUIControllList.Count == 0)
        {
          bGetNextAward = true;
        }

        if (localAwards.Contains("Cards"))
        {
          // The value is turned into a string and split on '_'; a JSON number such as 3 becomes
          // the single ID "3", giving bonus "Card_3" and, when queueing, entry "Card_3".
          string[] cardIDs = localAwards["Cards"].ToString().Split('_');

          for (int i = 0; i < cardIDs.Length; ++i)
          {
            BonusShow.AddBonus("Card_" + cardIDs[i]);

            if (bGetNextAward)
            {
              m_pobjParent.m_queUIControllList.Enqueue("Card_" + cardIDs[i]);
            }
          }
        }

        if (localAwards.Contains("Card_Merger"))
        {
          string[] CardMerger = localAwards["Card_Merger"].ToString().Split('_');
          // Expects "id_count". Example: "62_4" adds bonus "Cards_62_4" and, when queueing,
          // enqueues "Card_62" four times. A value without '_' throws IndexOutOfRangeException,
          // and a non-numeric count makes int.Parse throw.
          BonusShow.AddBonus("Cards_" + CardMerger[0] + "_" + CardMerger[1]);

          for (int i = 0; i < int.Parse(CardMerger[1]); ++i)
          {
            if (bGetNextAward)
            {
              m_pobjParent.m_queUIControllList.Enqueue("Card_" + CardMerger[0]);
            }
          }
        }

        if (localAwards.Contains("Runes"))
        {
          string[] runeIDs = localAwards["Runes"].ToString().Split('_');

          for (int i = 0; i < runeIDs.Length; ++i)
          {
            // Runes work like Cards with the "Rune_" prefix; guide "4" awards 11, giving
            // "Rune_11".
            BonusShow.AddBonus("Rune_" + runeIDs[i]);
            if (bGetNextAward)
            {
              m_pobjParent.m_queUIControllList.Enqueue("Rune_" + runeIDs[i]);
            }             
          }    
        }

        if (localAwards.Contains("Coins"))
        {
          // Coins only add a bonus entry, such as "Coins_1000_0" for guide "3"; nothing is queued
          // for them.
          BonusShow.AddBonus("Coins_" + localAwards["Coins"].ToString() + "_" + "0");                     
        }

        // Closing the popup calls MessageBoxCallback, which raises finishCondition; every award
        // step built here finishes on Tap.
        BonusShow.Show(MessageBoxCallback);
				
				UISystem.Instance.EnableControl(true);
				// Returning here skips controlParam, bControlUIWrapper, dialog creation and the
				// None finish check, so an award step ends when its finishCondition arrives, as
				// from the popup callback.
				return;
			}
			else
			{
				if (!string.IsNullOrEmpty(controlParam) && uiWrapper != null)
				{
					uiWrapper.Control(controlParam);
				}
			}

			// Dequeues one entry per step. Example for guide "3" when its award step queued
			// entries: "Card_9" goes to the first ClickCard step and the four "Card_62" entries to
			// the next four; with an empty queue nothing is controlled.
			if (bControlUIWrapper && uiWrapper != null && m_pobjParent.m_queUIControllList.Count > 0)
			{
				uiWrapper.Control(m_pobjParent.m_queUIControllList.Dequeue());
			}

			if (opDialog != null)
			{
				// The dialog is created asynchronously, so m_objDialog stays null until the
				// callback runs. A dialog that arrives after Stop is destroyed at once.
				UISystem.Instance.CreateDialogGuideBox(opDialog, delegate(GameObject layer)
				{
					m_objDialog = layer;

					if (m_objDialog == null)
						return;

					if (!m_bActive)
					{
						UISystem.Instance.DestroyGuideDialog(m_objDialog);
						m_objDialog = null;
						return;
					}

					// The dialog gets this step and MessageBoxCallback, so its callback raises
					// this step's finishCondition.
					m_objDialog.GetComponent<StepDialog>().Init(this);
					m_objDialog.GetComponent<StepDialog>().SetCallback(MessageBoxCallback);
				});
			}
			else
			{
				// With no dialog to wait for, control is enabled here, as it is on the award path.
				UISystem.Instance.EnableControl(true);
			}

			// Stopping inside Start leaves m_bActive false, which Enter and OnEvent turn into
			// Finish.
			if (this.finishCondition == GuideCondition.None)
			{
				this.Stop();
			}
		}

		/// <summary>
		/// The return code is ignored; the step's own finishCondition is raised, so a Tap step
		/// finishes, and a step that finishes on another condition receives that condition when the
		/// callback fires.
		/// </summary>
		private void MessageBoxCallback(int ret)
		{
			GuideSystem.Instance.OnEvent(finishCondition, uiWrapper);
		}

		/// <summary>
		/// Ends the step. m_bActive is cleared first so that a dialog whose creation callback has
		/// not run yet is destroyed on arrival; the wrapper is resumed under the same flag that
		/// paused it and then forgotten, and a lost point is reported when one is set.
		/// </summary>
		private void Stop()
		{
			m_bActive = false;

			if (bPauseUIonStart && uiWrapper != null)
			{
				uiWrapper.Resume();
			}

			uiWrapper = null;
			UISystem.Instance.EnableControl(false);

			if (opDialog != null)
			{
        // m_objDialog is still null here when the creation callback has not run; that callback
        // then sees m_bActive false and destroys the late dialog itself.
        UISystem.Instance.DestroyGuideDialog(m_objDialog);

        m_objDialog = null;
			}

			if (n32LastPoint != -1)
			{
				WWWForm form = new WWWForm();
				form.AddField("LostPoint", this.n32LastPoint.ToString());
				// The reply only logs, so a failed report is not sent again.
				HttpClient.Instance.Request("user.php?do=EditLostPoint", form, this.OnAckLostPoint);
			}
		}

		private void OnAckLostPoint(Response res)
		{
      DebugLog.Log("Receive Lost Point "+ n32LastPoint);
		}

		/// <summary>
		/// Writes the local fresh step for the parent's guide ID. Each call in this class follows a
		/// successful server reply carrying the same value, and OnFinish calls it on the guide's
		/// last step.
		/// </summary>
		public void ChangeFreshStep(int step)
		{
				UserData.Instance.Info.SetFreshStep(m_pobjParent.m_strGuideID, step);
		}
	}

	/// <summary>
	/// None: the event was not used, or the step or guide is waiting; Active: started or eligible
	/// and now waiting; Finish: done. Guide.OnEvent turns a step's Active into None, so for
	/// GuideSystem only Finish marks a running guide as ended.
	/// </summary>
	public enum Result
	{
		None,
		Active,
		Finish
	}

	/// <summary>
	/// Orders by ascending m_n32Priority through subtraction: priorities 1 and 6 give -5, so the
	/// priority-1 guide comes first.
	/// </summary>
	private class GuideComparer : IComparer<GuideSystem.Guide>
	{
		public int Compare(GuideSystem.Guide a, GuideSystem.Guide b)
		{
			return a.m_n32Priority - b.m_n32Priority;
		}
	}

	/// <summary>
	/// One tutorial: an ordered step list, start conditions, a prerequisite and the server values
	/// that mark its progress. Activate starts it, OnEvent tests eligibility while it is inactive
	/// and drives the current step while it is active, and StepOver advances until a step waits or
	/// the list ends.
	/// </summary>
	public class Guide
	{
		/// <summary>
		/// Dictionary key in GuideSystem and prefix of every FreshStep string, as in "3_6".
		/// </summary>
		public string m_strGuideID;
		/// <summary>
		/// ID of a guide that must be complete, meaning absent from m_objGuidesData, before this
		/// one can start; null or empty skips the test.
		/// </summary>
		public string m_strPrevious;
		/// <summary>
		/// Used twice: as the sort key when several guides become eligible in one event, and as the
		/// minimum UserData level in OnEvent.
		/// </summary>
		public int m_n32Priority;
		private List<GuideCondition> m_listStartConditions = new List<GuideCondition>();
		/// <summary>
		/// UI layer Activate navigates to after entering the first steps; null or empty skips
		/// navigation.
		/// </summary>
		public string m_strStartUIPath;
		/// <summary>
		/// Step number whose finish triggers the m_StepMax report in Step.OnEvent.
		/// </summary>
		public int m_LogicFinish;
		/// <summary>
		/// Value reported to EditFresh by that check and by OnFinish.
		/// </summary>
		public int m_StepMax;
		/// <summary>
		/// Index into m_listSteps, not an n32Step value; Activate sets it to -1 so StepOver's first
		/// increment lands on 0.
		/// </summary>
		public int m_n32CurrStep;
		public List<GuideSystem.Step> m_listSteps;
		/// <summary>
		/// Set by Activate; while false, OnEvent only answers whether the guide could start.
		/// </summary>
		private bool m_bActive;
		/// <summary>
		/// Set when GuideSystem queues the guide so later events do not queue it twice; Activate
		/// clears it.
		/// </summary>
		private bool m_bPrepared;

		/// <summary>
		/// Control targets shared by this guide's steps: award steps and the EditFresh award reply
		/// add entries, each bControlUIWrapper step removes one, and OnStepError empties it.
		/// </summary>
		public Queue<String> m_queUIControllList = new Queue<string>();

		public bool Active
		{
			get
			{
				return this.m_bActive;
			}
		}

		public bool Prepared
		{
			get
			{
				return this.m_bPrepared;
			}
			set
			{
				this.m_bPrepared = value;
			}
		}

		/// <summary>
		/// Steps run in insertion order; n32Step plays no part in the ordering.
		/// </summary>
		public void AddStep(GuideSystem.Step step)
		{
			if (this.m_listSteps == null)
			{
				this.m_listSteps = new List<GuideSystem.Step>();
			}
			this.m_listSteps.Add(step);
		}

		/// <summary>
		/// Empties m_queUIControllList, so a later activation starts without stale targets.
		/// </summary>
		public void OnStepError()
		{
			// Puts the guide back to a not-started, not-queued state so its start conditions can
			// queue it again, then sends the UI back to root through OnGuideError.
			m_bActive = false;
			m_bPrepared = false;
			m_n32CurrStep = 0;
			m_queUIControllList.Clear();
			GuideSystem.Instance.OnGuideError();
		}

		/// <summary>
		/// Duplicate conditions are ignored.
		/// </summary>
		public void AddCondition(GuideCondition condition)
		{
			if (!this.m_listStartConditions.Contains(condition))
			{
				this.m_listStartConditions.Add(condition);
			}
		}

		/// <summary>
		/// Marks the guide active, clears Prepared and enters the first steps with the triggering
		/// event. A None result, meaning the first step waits for its start condition, becomes
		/// Active so GuideSystem keeps the guide at the head; Finish means every step ended at
		/// once. Navigation to m_strStartUIPath happens after the steps are entered.
		/// </summary>
		public GuideSystem.Result Activate(GuideCondition condition, IUIWrapper wrapper)
		{
			this.m_bActive = true;
			this.m_bPrepared = false;
			this.m_n32CurrStep = -1;
			GuideSystem.Result result = this.StepOver(condition, wrapper);
			if (result == GuideSystem.Result.None)
			{
				result = GuideSystem.Result.Active;
			}
			if (!string.IsNullOrEmpty(this.m_strStartUIPath))
			{
				// If the layer is already shown nothing more is done; otherwise try going back to
				// it, and as a last resort return to root and create the layer unless it is the
				// root layer.
				if (UISystem.Instance.InLayer(this.m_strStartUIPath))
				{
					return result;
				}
				if (UISystem.Instance.Backward(this.m_strStartUIPath))
				{
					return result;
				}
				UISystem.Instance.BacktoRoot();
				if (!UISystem.Instance.IsRootLayer(this.m_strStartUIPath))
				{
					UISystem.Instance.CreateLayer(this.m_strStartUIPath);
				}
			}
			else if (m_strGuideID == "7")
			{
				// Guide "7" has no start path; instead the top layer is sent LoadMap with "2".
				UISystem.Instance.Top.SendMessage("LoadMap", "2");
			}
			return result;
		}

		/// <summary>
		/// While inactive this only tests eligibility and changes no state: the condition must be a
		/// start condition, the previous guide must be complete, and the player's level must reach
		/// m_n32Priority. Example: guide "3" has priority 4 when the language is "en" and 7
		/// otherwise, so a level 5 player qualifies only under "en".
		/// </summary>
		public GuideSystem.Result OnEvent(GuideCondition condition, IUIWrapper wrapper)
		{
			if (!this.m_bActive)
			{
				if (!this.m_listStartConditions.Contains(condition))
				{
					return GuideSystem.Result.None;
				}
				if (!string.IsNullOrEmpty(this.m_strPrevious) && !GuideSystem.Instance.IsGuideComplete(this.m_strPrevious))
				{
					return GuideSystem.Result.None;
				}
				if (UserData.Instance.Info.Level < this.m_n32Priority)
				{
					return GuideSystem.Result.None;
				}
				return GuideSystem.Result.Active;
			}

			// m_n32CurrStep is valid here because Activate ran StepOver, which either stopped on a
			// step or returned Finish, after which the guide is dequeued.
			GuideSystem.Result result = this.m_listSteps [this.m_n32CurrStep].OnEvent (condition, wrapper);
			if (result == GuideSystem.Result.Finish)
			{
				result = this.StepOver(condition, wrapper);
			}
			// A step that only started is not an end for GuideSystem, so Active becomes None.
			if (result == GuideSystem.Result.Active)
			{
				result = GuideSystem.Result.None;
			}
			return result;
		}

		/// <summary>
		/// Moves to the next step and enters it, repeating while steps finish immediately; reaching
		/// the end calls OnFinish and returns Finish. Example: in guide "1", after the Tap that
		/// ends step 1, step 2 has startCondition None and starts at once, so the loop stops with
		/// Active.
		/// </summary>
		private GuideSystem.Result StepOver(GuideCondition condition, IUIWrapper wrapper)
		{
			GuideSystem.Result result = GuideSystem.Result.None;
			do
			{
				this.m_n32CurrStep++;
				if (this.m_n32CurrStep >= this.m_listSteps.Count)
				{
					OnFinish();
					return GuideSystem.Result.Finish;
				}
				result = this.m_listSteps[this.m_n32CurrStep].Enter(condition, wrapper);
			}
			while (result == GuideSystem.Result.Finish);
			return result;
		}

		/// <summary>
		/// Runs once the last step is done, before GuideSystem drops the guide. Guide "2" also
		/// fires a tutorial-finish tracking event.
		/// </summary>
		private void OnFinish()
		{
      if(m_strGuideID == "2")
      {
        MATPlugins.MATtrackAction(MATPlugins.EventID.Tutorialfinish,0,null);
      }

			GuideSystem.Step lastStep = m_listSteps[m_listSteps.Count-1];

      // The same test InitGuideData uses to build guide "0": without the "<UID>Antecedent"
      // PlayerPrefs key and with guide "1" below step 2, nothing is reported.
      if(!PlayerPrefs.HasKey(UserData.Instance.Info.UID+"Antecedent") && UserData.Instance.Info.GetFreshStep("1") < 2)
      {        
        return;
      }
        
      // Reports m_StepMax unless the stored value has already reached it; lastStep is captured so
      // the reply can store the value through ChangeFreshStep.
      if (UserData.Instance.Info.GetFreshStep(m_strGuideID) < m_StepMax)
      {
        WWWForm form = new WWWForm();
        form.AddField("FreshStep", m_strGuideID + "_" + m_StepMax);
        HttpClient.Instance.Request("user.php?do=EditFresh", form, (Response res) =>
        {
          if (!res.Success)
          {
            DebugLog.Log("EditFresh failed when guide finish! Retry in 3 seconds");
            // A failed reply schedules OnFinish again after 3 seconds, which rechecks the stored
            // value and resends, repeating until a request succeeds.
            GameClient.Instance.NextTick(OnFinish,3f);
            return;
          }

          lastStep.ChangeFreshStep(m_StepMax);                  
        });
      }
		}
	}

	/// <summary>
	/// False until InitGuideData completes and again after Clear; OnEvent logs an error and drops
	/// events meanwhile.
	/// </summary>
	private bool m_bInit;

	/// <summary>
	/// Display names set in InitGuideData before any builder runs, because the builders copy them
	/// into the steps' name fields.
	/// </summary>
	private string m_strNpc_MuYeWan;

	private string m_strNpc_ZiLaiYe;

	private string m_strNpc_MingRen;

	private string m_strNpc_KaKaXi;

	/// <summary>
	/// Guides not yet finished, keyed by ID. Completion is recorded by removal, so a guide that
	/// InitGuideData skipped because its stored step passed the threshold also counts as complete.
	/// </summary>
	private Dictionary<string, GuideSystem.Guide> m_objGuidesData = new Dictionary<string, GuideSystem.Guide>();

	/// <summary>
	/// The head is the guide being run; guides behind it are Prepared and wait for the head to
	/// leave the queue.
	/// </summary>
	private Queue<GuideSystem.Guide> m_queActiveGuides = new Queue<GuideSystem.Guide>();

  /// <summary>
  /// True for any ID not in the dictionary, including IDs never built and every ID after Clear.
  /// Example: guide "2" names "1" as previous; once guide "1" has stored step 21 it is not built,
  /// so guide "2" may start.
  /// </summary>
  public bool IsGuideComplete(string guideID)
  {
    return !m_objGuidesData.ContainsKey(guideID);
  }

  /// <summary>
  /// Removes only the dictionary entry; m_queActiveGuides is left as it is.
  /// </summary>
  public void RemoveGuide(string id)
  {
    m_objGuidesData.Remove(id);
  }

	/// <summary>
	/// Counts every queued guide, including ones prepared but not yet activated.
	/// </summary>
	public bool InAnyGuide
	{
		get
		{
			return m_queActiveGuides.Count > 0;
		}
	}


	/// <summary>
	/// Called by Guide.OnStepError.
	/// </summary>
	public void OnGuideError()
	{
		UISystem.Instance.BacktoRoot();
	}

	#region 数据构造

	/// <summary>
	/// Every builder indexes m_objGuidesData with its own key, so it must run after InitGuideData
	/// adds that guide; the indexer throws KeyNotFoundException otherwise. Here all eleven steps,
	/// numbered 1 to 11, start on BattleDialogue and end on Tap, so each line waits for its own
	/// BattleDialogue event.
	/// </summary>
	private void BuildGuide_0Data()
	{
		// Post-increment gives the first step number 1.
		int stepCount = 1;
   
		GuideSystem.Step step = new GuideSystem.Step(m_objGuidesData["0"]);
		step.n32Step = stepCount++;
		step.strId = "first_battle1";
    step.rightPerson = "215_0";
		step.rightName = "迪达拉";
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.BattleDialogue;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["0"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["0"]);
		step.n32Step = stepCount++;
    step.strId = "first_battle2";
    step.leftPerson =  "133_0";
    step.leftName = "纲手"; 
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.BattleDialogue;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["0"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["0"]);
		step.n32Step = stepCount++;
		step.strId = "first_battle3";
    step.rightPerson = "213_0";
		step.rightName = "鬼鲛";
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.BattleDialogue;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["0"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["0"]);
		step.n32Step = stepCount++;
		step.strId = "first_battle4";
    step.leftPerson =  "133_0";
    step.leftName = "纲手"; 
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.BattleDialogue;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["0"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["0"]);
		step.n32Step = stepCount++;
    step.strId = "first_battle5";
    step.leftPerson =  "103_0";
    step.leftName = "鸣人"; 
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.BattleDialogue;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["0"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["0"]);
		step.n32Step = stepCount++;
		step.strId = "first_battle6";
    step.rightPerson = "213_0";
		step.rightName = "鬼鲛";
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.BattleDialogue;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["0"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["0"]);
		step.n32Step = stepCount++;
		step.strId = "first_battle7";
    step.leftPerson =  "103_0";
    step.leftName = "鸣人"; 
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.BattleDialogue;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["0"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["0"]);
		step.n32Step = stepCount++;
    step.strId = "first_battle8";
    step.rightPerson =  "225_0";
    step.rightName = "面具男"; 
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.BattleDialogue;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["0"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["0"]);
		step.n32Step = stepCount++;
		step.strId = "first_battle9";
    step.rightPerson =  "225_0";
    step.rightName = "面具男"; 
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.BattleDialogue;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["0"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["0"]);
		step.n32Step = stepCount++;
    step.strId = "first_battle10";
    step.leftPerson =  "103_0";
    step.leftName = "鸣人"; 
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.BattleDialogue;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["0"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["0"]);
		step.n32Step = stepCount++;
    step.strId = "first_battle11";
    step.leftPerson = "133_0";
    step.leftName = "纲手"; 
    step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.BattleDialogue;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["0"].AddStep (step);
	}

  /// <summary>
  /// Guide "1": twenty-two steps numbered 1 to 22. The first waits for EnterMainUI; most later ones
  /// start on None and so follow the previous step at once, while the battle steps wait for battle
  /// events. Its m_LogicFinish is 22, so ending the last step first reports "1_22", and
  /// n32LastPoint values 4 to 7 are reported as their steps stop.
  /// </summary>
  private void BuildGuide_1Data()
  {
    int stepCount = 1;

    GuideSystem.Step step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.strId = "战斗引导01";
    step.leftPerson = "101_1";
    step.leftName = "鸣人";
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.EnterMainUI;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.strId = "战斗引导02";
    step.rightPerson = "111_0";
    step.rightName = "火影";
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.strId = "战斗引导03";
    step.leftPerson = "101_9";
    step.leftName = "？？";
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.strId = "战斗引导04";
    step.rightPerson = "111_9";
    step.rightName = "火影";
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.strId = "战斗引导05";
    // The portrait prefix follows Sex == 1; NickName and Sex are read while building, so later
    // changes show only after Clear and InitGuideData.
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.strId = "战斗引导06";
    step.rightPerson = "111_2";
    step.rightName = "火影";
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    // A step without strId; its dialog stays up until EnterMapUI arrives.
    step.opDialog = "Guide/Map_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterMapUI;
    step.n32LastPoint = 4;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.strId = "战斗引导07";
    step.rightPerson = "104_9";
    step.rightName = "小樱？";
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.strId = "战斗引导08";
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_4" : "m_0_4";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["1"].AddStep(step);
    
    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.strId = "战斗引导09";
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_2" : "m_0_2";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["1"].AddStep(step);
    
    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.strId = "战斗引导10";
    step.rightPerson = "101_2";
    step.rightName = "鸣人";
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.strId = "战斗引导11";
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_2" : "m_0_2";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Dialog_ClickStage1_1";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterStageUI;
    step.n32LastPoint = 5;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Battle_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterBattleUI;
    step.n32LastPoint = 6;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
		step.n32Step = stepCount++;
    step.strId = "fightGuide1";
    step.opDialog = "Guide/Battle_Mid_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    // The wrapper that came with the event is paused while this dialog shows and resumed in Stop.
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = false;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
		step.n32Step = stepCount++;
    step.strId = "fightGuide2";
    step.opDialog = "Guide/Battle_Card_Dialog";
    // StepOver enters this step with the Tap that ended the previous one, which does not match, so
    // the guide waits until the battle raises AttackerCardEnterWait.
    step.startCondition = GuideCondition.AttackerCardEnterWait;
    step.finishCondition = GuideCondition.Tap;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = true;
    m_objGuidesData["1"].AddStep(step);
    
    step = new GuideSystem.Step(m_objGuidesData["1"]);
		step.n32Step = stepCount++;
    step.strId = "fightGuide3";
    step.opDialog = "Guide/Battle_Card1_Dialog";
    step.startCondition = GuideCondition.AttackerCardWaitReady;
    step.finishCondition = GuideCondition.ClickWaitingCard;
    m_objGuidesData["1"].AddStep(step);
   
    step = new GuideSystem.Step(m_objGuidesData["1"]);
		step.n32Step = stepCount++;
    step.strId = "fightGuide4";
    step.opDialog = "Guide/Battle_Card2_Dialog";
    step.startCondition = GuideCondition.CardManualEnterBattleArea;
    step.finishCondition = GuideCondition.ClickButtonManualBattle;
    m_objGuidesData["1"].AddStep(step);
    
    step = new GuideSystem.Step(m_objGuidesData["1"]);
		step.n32Step = stepCount++;
    step.strId = "fightGuide5";
    step.opDialog = "Guide/Battle_Card3_Dialog";
    step.startCondition = GuideCondition.DenfenderHPLost;
    step.finishCondition = GuideCondition.Tap;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = true;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
		step.n32Step = stepCount++;
    step.strId = "fightGuide6";
    step.opDialog = "Guide/Battle_Card5_Dialog";
    step.startCondition = GuideCondition.AttackerCardHPLost;
    step.finishCondition = GuideCondition.Tap;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = true;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Box";
    step.startCondition = GuideCondition.None;
    // Starts right after fightGuide6 and stays until AttackerCardWaitReady arrives.
    step.finishCondition = GuideCondition.AttackerCardWaitReady;
    m_objGuidesData["1"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["1"]);
		step.n32Step = stepCount++;
    step.strId = "fightGuide7";
    step.opDialog = "Guide/Battle_Card4_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.ClickButtonAutoBattle;
    step.n32LastPoint = 7;
    m_objGuidesData["1"].AddStep(step);
  }

  /// <summary>
  /// Guide "2": eighteen steps numbered 1 to 18. When the guide is triggered by EnterMainUI, the
  /// first step waits for EnterMapUI while Activate navigates toward MapStage/MapUI. Step 9 is the
  /// edit point ("2_10"), step 10 the local award, steps 13 and 14 drive the wrapper, and step 16
  /// carries the m_LogicFinish report "2_17".
  /// </summary>
  private void BuildGuide_2Data ()
  {
    int stepCount = 1;

    GuideSystem.Step step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.strId = "卡组引导01";  
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_3" : "m_0_3";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.EnterMapUI;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.strId = "卡组引导02";  
    step.rightPerson = "201_0";
    step.rightName = "无名忍者";
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.strId = "卡组引导03";  
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.strId = "卡组引导04";  
    step.rightPerson = "201_0";
    step.rightName = "无名忍者";
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.strId = "卡组引导05";  
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_2" : "m_0_2";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.strId = "卡组引导06";  
    step.rightPerson = "201_0";
    step.rightName = "无名忍者";
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["2"].AddStep(step);
    
    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.strId = "卡组引导07";  
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["2"].AddStep(step);
    
    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.strId = "卡组引导08";  
    step.rightPerson = "112_0";
    step.rightName = "木叶丸";
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.strId = "卡组引导09";  
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_1" : "m_0_1";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    step.bEditPoint = true;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.opDialog = null;
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    // The JSON number 3 becomes the string "3", giving bonus and control entry "Card_3".
    step.localAwards = JsonMapper.ToObject("{\"Cards\":3}");
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Dialog_ClickButtonCardGroup";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterCardRuneGroup;
    step.n32LastPoint = 8;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/CardSetting_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterSetCard;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = false;
    step.n32LastPoint = 9;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Cards_Runes_Cancel_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.ClickCard;
    // Passed as is to the wrapper's Control at start, separate from the queued entry that step 14
    // uses.
    step.controlParam = "EquipCard_33";
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = false;
    m_objGuidesData["2"].AddStep(step);
    
    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Cards_Runes_Cancel_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.ClickCard;  
    // Uses the entry queued by the award step or by the EditFresh reply, if there is one.
    step.bControlUIWrapper = true;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = true;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Dialog_ClickButtonSave";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterCardRuneGroup;
    step.n32LastPoint = 10;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Button_Back";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.ClickButtonBack;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Dialog_ClickStage1_2";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterStageUI;
    step.n32LastPoint = 11;
    m_objGuidesData["2"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["2"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Battle_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterBattleUI;
    step.n32LastPoint = 12;
    m_objGuidesData["2"].AddStep(step);

  }


	/// <summary>
	/// Guide "6": four steps numbered 1, 2, 3 and 5, because stepCount is incremented once more
	/// before the last; with m_LogicFinish 5, ending that last step first reports "6_5".
	/// </summary>
	private void BuildGuide_6Data()
	{
		int stepCount = 1;

		GuideSystem.Step step = new GuideSystem.Step(m_objGuidesData["6"]);
		step.n32Step = stepCount++;
    step.strId = "碎片引导第一句";  
    step.rightPerson = "112_0";
    step.rightName = m_strNpc_MuYeWan;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.GetPiece;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["6"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["6"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Piece1_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterExchangePieceUI;
    m_objGuidesData["6"].AddStep(step);
    
		step = new GuideSystem.Step(m_objGuidesData["6"]);
		step.n32Step = stepCount++;
    step.strId = "碎片引导第二句";  
    step.rightPerson = "112_0";
    step.rightName = m_strNpc_MuYeWan;
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["6"].AddStep (step);

    // Skips number 4.
    stepCount++;
    step = new GuideSystem.Step(m_objGuidesData["6"]);
    step.n32Step = stepCount++;
    step.strId = "碎片引导第三句";  
    step.rightPerson = "112_0";
    step.rightName = m_strNpc_MuYeWan;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["6"].AddStep(step);

	}
  
	/// <summary>
	/// Guide "3": eighteen steps numbered 1 to 3 and 5 to 19. Step 5 is the edit point, step 6 the
	/// local award, five ClickCard steps drive the wrapper, and step 18 matches m_LogicFinish 18,
	/// so it reports "3_17" while the stored step is below 17.
	/// </summary>
	private void BuildGuide_3Data()
  {
    int stepCount = 1;
		
    GuideSystem.Step step = new GuideSystem.Step(m_objGuidesData["3"]);
		step.n32Step = stepCount++;
    step.strId = "强化引导第一句";  
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.EnterMainUI;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["3"].AddStep(step);
    
		step = new GuideSystem.Step(m_objGuidesData["3"]);
		step.n32Step = stepCount++;
    step.strId = "强化引导第二句";  
    step.rightPerson = "112_1";
    step.rightName = m_strNpc_MuYeWan;
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["3"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["3"]);
		step.n32Step = stepCount++;
    step.strId = "强化引导第三句";
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
    step.leftName = UserData.Instance.Info.NickName; 
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["3"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["3"]);
    // Skips number 4, so the edit step below gets 5.
    stepCount++;
    step.n32Step = stepCount++;
    step.strId = "强化引导第四句";
    step.rightPerson = "112_1";
    step.rightName = m_strNpc_MuYeWan; 
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.Tap;
    step.bEditPoint = true;
		m_objGuidesData ["3"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["3"]);
		step.n32Step = stepCount++;
    step.opDialog = null;
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.Tap;
    // Queues "Card_9" and then "Card_62" four times when the control queue is empty, and shows a
    // coin bonus.
    step.localAwards = JsonMapper.ToObject("{\"Cards\":\"9\",\"Card_Merger\":\"62_4\",\"Coins\":\"1000\"}");
		m_objGuidesData ["3"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["3"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/Strength_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.EnterStrengthRoom;
		m_objGuidesData ["3"].AddStep (step);
		
    step = new GuideSystem.Step(m_objGuidesData["3"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/StrengthCard_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.EnterStrengthCard;
		m_objGuidesData ["3"].AddStep (step);
		
    step = new GuideSystem.Step(m_objGuidesData["3"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/Strength_SelectTarget";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.EnterSelectInterface;
		m_objGuidesData ["3"].AddStep (step);

    // First of the five bControlUIWrapper ClickCard steps; each takes one entry from the guide's
    // control queue.
    step = new GuideSystem.Step(m_objGuidesData["3"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/Strength_SelectCard1_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.ClickCard;
		step.bControlUIWrapper = true;
		step.bPauseUIonStart = true;
		step.bResumeUIonFInish = true;
    m_objGuidesData ["3"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["3"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Button_Back";
    step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.EnterStrengthCard;
		m_objGuidesData ["3"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["3"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/Strength_SelectMaterial_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.EnterSelectInterface;
		m_objGuidesData ["3"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["3"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/Strength_SelectCard1_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.ClickCard;
		step.bControlUIWrapper = true;
		step.bPauseUIonStart = true;        
    step.bResumeUIonFInish = false;
		m_objGuidesData ["3"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["3"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/Strength_SelectCard1_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.ClickCard;
		step.bControlUIWrapper = true;
		step.bPauseUIonStart = true;
    step.bResumeUIonFInish = false;
		m_objGuidesData ["3"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["3"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Strength_SelectCard1_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.ClickCard;
    step.bControlUIWrapper = true;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = false;
    m_objGuidesData ["3"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["3"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Strength_SelectCard1_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.ClickCard;
    step.bControlUIWrapper = true;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = true;
    m_objGuidesData ["3"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["3"]);
    step.n32Step = stepCount++;
    step.opDialog = "Guide/Button_Back";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterStrengthCard;
    m_objGuidesData ["3"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["3"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/Strength2_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.EnterStrengthResult;
		m_objGuidesData ["3"].AddStep (step);
	
    step = new GuideSystem.Step (m_objGuidesData ["3"]);
    step.n32Step = stepCount++;
    step.strId = "强化引导第五句";  
    step.leftPerson = "112_1";
    step.leftName = m_strNpc_MuYeWan;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData ["3"].AddStep (step);
	}


	/// <summary>
	/// Guide "4": thirteen steps numbered 1 to 13, started by EnterMainUI. Step 4 is the edit point
	/// ("4_5"), step 5 awards a rune, step 8 drives the wrapper, and step 9 matches m_LogicFinish 9
	/// and reports "4_13".
	/// </summary>
	private void BuildGuide_4Data()
	{
		int stepCount = 1;
		
    GuideSystem.Step step = new GuideSystem.Step(m_objGuidesData["4"]);
		step.n32Step = stepCount++;
    step.strId = "符文引导第一句";  
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.EnterMainUI;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["4"].AddStep(step);
    
    step = new GuideSystem.Step(m_objGuidesData["4"]);
    step.n32Step = stepCount++;
    step.strId = "符文引导第二句";  
    step.rightPerson = "112_1";
    step.rightName = m_strNpc_MuYeWan;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["4"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["4"]);
    step.n32Step = stepCount++;
    step.strId = "符文引导第三句";  
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["4"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["4"]);
    step.n32Step = stepCount++;
    step.strId = "符文引导第四句";  
    step.rightPerson = "112_1";
    step.rightName = m_strNpc_MuYeWan;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    step.bEditPoint = true;
    m_objGuidesData["4"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["4"]);
    step.opDialog = null;
    step.n32Step = stepCount++;
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    // The JSON number 11 gives bonus and control entry "Rune_11", used by step 8.
    step.localAwards = JsonMapper.ToObject("{\"Runes\":11}");
    m_objGuidesData["4"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["4"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/Dialog_ClickButtonCardGroup_Rune";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterCardRuneGroup;
    m_objGuidesData["4"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["4"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/Dialog_ClickButtonSetRune";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterSetRune;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = false;
    m_objGuidesData["4"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["4"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/Cards_Runes_Cancel_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.ClickRune;
    step.bControlUIWrapper = true;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = true;
    m_objGuidesData["4"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["4"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/Dialog_ClickButtonSave";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.EnterCardRuneGroup;
		m_objGuidesData ["4"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["4"]);
    step.n32Step = stepCount++;
    step.strId = "符文引导第五句";  
    step.rightPerson = "112_1";
    step.rightName = m_strNpc_MuYeWan;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["4"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["4"]);
    step.n32Step = stepCount++;
    step.strId = "符文引导第六句";  
    step.rightPerson = "112_1";
    step.rightName = m_strNpc_MuYeWan;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["4"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["4"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/Rune_Detail_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.ClickRune;
		m_objGuidesData ["4"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["4"]);
    step.n32Step = stepCount++;
    step.strId = "符文引导第七句";  
    step.rightPerson = "112_1";
    step.rightName = m_strNpc_MuYeWan;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["4"].AddStep(step);
	}

	/// <summary>
	/// Guide "5": sixteen steps numbered 1 to 16. Step 3 is marked bEditPoint, but Step.OnEvent
	/// skips the request for guide "5" step 3; step 4 grants coins only, so nothing is queued, and
	/// step 16 matches m_LogicFinish and reports "5_16".
	/// </summary>
	private void BuildGuide_5Data()
	{
		int stepCount = 1;
		
    GuideSystem.Step step = new GuideSystem.Step(m_objGuidesData["5"]);
		step.n32Step = stepCount++;
    step.strId = "冥想引导第一句";  
    step.rightPerson = "108_0";
    step.rightName = m_strNpc_ZiLaiYe;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.EnterMainUI;
    step.finishCondition =  GuideCondition.Tap;
    m_objGuidesData["5"].AddStep(step);
    
    step = new GuideSystem.Step(m_objGuidesData["5"]);
    step.n32Step = stepCount++;
    step.strId = "冥想引导第二句";  
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["5"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["5"]);
    step.n32Step = stepCount++;
    step.strId = "冥想引导第三句";  
    step.rightPerson = "108_0";
    step.rightName = m_strNpc_ZiLaiYe;
    step.opDialog = "Guide/White_Dialog";
    step.bEditPoint = true;
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["5"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["5"]);
    step.n32Step = stepCount++;
    step.opDialog = null;
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    step.localAwards = JsonMapper.ToObject("{\"Coins\":6000}");
    m_objGuidesData["5"].AddStep(step);

    step = new GuideSystem.Step(m_objGuidesData["5"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/ClickMuse_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.EnterMuse;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = false;
    m_objGuidesData ["5"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["5"]);
    step.n32Step = stepCount++;
    step.strId = "冥想引导第四句";        
    step.rightPerson = "108_0";
    step.rightName = m_strNpc_ZiLaiYe;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = false;
    m_objGuidesData ["5"].AddStep (step);
		
    step = new GuideSystem.Step(m_objGuidesData["5"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/ClickMuse1_Dialog";
    step.bPauseUIonStart = true;
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.GetMuseResult;
		m_objGuidesData ["5"].AddStep (step);
		
    step = new GuideSystem.Step(m_objGuidesData["5"]);
    step.n32Step = stepCount++;
    step.strId = "冥想引导第五句";        
    step.rightPerson = "108_0";
    step.rightName = m_strNpc_ZiLaiYe;
    step.opDialog = "Guide/White_Dialog";
    step.bPauseUIonStart = true;
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData ["5"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["5"]);
    step.n32Step = stepCount++;
    step.strId = "冥想引导第六句";        
    step.rightPerson = "108_0";
    step.rightName = m_strNpc_ZiLaiYe;
    step.opDialog = "Guide/White_Dialog";
    step.bPauseUIonStart = true;
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData ["5"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["5"]);
    step.n32Step = stepCount++;
    step.strId = "冥想引导第七句";          
    step.rightPerson = "108_0";
    step.rightName = m_strNpc_ZiLaiYe;
    step.opDialog = "Guide/White_Dialog";
    step.bPauseUIonStart = true;
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData ["5"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["5"]);
    step.n32Step = stepCount++;
    step.strId = "冥想引导第八句";        
    step.rightPerson = "108_0";
    step.rightName = m_strNpc_ZiLaiYe;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.bPauseUIonStart = true;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData ["5"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["5"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/ClickMuse1_Dialog";
    step.startCondition = GuideCondition.None;
    step.bPauseUIonStart = true;
		step.finishCondition = GuideCondition.GetMuseResult;
		m_objGuidesData ["5"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["5"]);
    step.n32Step = stepCount++;
    step.strId = "冥想引导第九句";        
    step.rightPerson = "108_0";
    step.rightName = m_strNpc_ZiLaiYe;
    step.opDialog = "Guide/White_Dialog";
    step.bPauseUIonStart = true;
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData ["5"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["5"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/ClickMuseHandler_Dialog";
    step.bPauseUIonStart = true;
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.ClickButtonMuseHandle;
		m_objGuidesData ["5"].AddStep (step);

		// No opDialog: control is enabled at once, and the paused wrapper stays paused until
		// ClickMuseHandleResult ends the step.
		step = new GuideSystem.Step(m_objGuidesData["5"]);
		step.n32Step = stepCount++;
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.ClickMuseHandleResult;
    step.bPauseUIonStart = true;
		m_objGuidesData ["5"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["5"]);
    step.n32Step = stepCount++;
    step.strId = "冥想引导第十句";        
    step.rightPerson = "108_0";
    step.rightName = m_strNpc_ZiLaiYe;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData ["5"].AddStep (step);
	}

  //秘境引导选卡界面
  private void BuildGuide_7Data()
  {
    // Guide "7": six steps numbered 1 to 5 and 7, started by MazeStageUnlock once guide "2" is
    // complete. The first two pause the wrapper, each resumed by its own Stop.
    int stepCount = 1;

    GuideSystem.Step step = new GuideSystem.Step(this.m_objGuidesData["7"]);
    step.n32Step = stepCount++;
    step.strId = "mazeGuide4";
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_1" : "m_0_1";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.MazeStageUnlock;
    step.finishCondition = GuideCondition.Tap;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = false;
    this.m_objGuidesData["7"].AddStep(step);

    step = new GuideSystem.Step(this.m_objGuidesData["7"]);
    step.n32Step = stepCount++;
    step.strId = "mazeGuide5";
    step.rightPerson = "102_0";
    step.rightName = m_strNpc_MingRen;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    step.bPauseUIonStart = true;
    step.bResumeUIonFInish = true;
    this.m_objGuidesData["7"].AddStep(step);

    step = new GuideSystem.Step(this.m_objGuidesData["7"]);
    step.n32Step = stepCount++;
    step.strId = "mazeGuide6";
    step.opDialog = "Guide/ClickMazeButton_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterMaze;
    this.m_objGuidesData["7"].AddStep(step);

    step = new GuideSystem.Step(this.m_objGuidesData["7"]);
    step.n32Step = stepCount++;
    step.strId = "mazeGuide7";
    step.opDialog = "Guide/ClickMazeEntrance_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.EnterMazeEntrance;
    this.m_objGuidesData["7"].AddStep(step);

    step = new GuideSystem.Step(this.m_objGuidesData["7"]);
    step.n32Step = stepCount++;
    step.strId = "mazeGuide8";
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_1" : "m_0_1"; ;
    step.leftName = UserData.Instance.Info.NickName; 
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    this.m_objGuidesData["7"].AddStep(step);
   
    // Skips number 6, so the last step is 7, which equals m_LogicFinish 7 and reports "7_7".
    stepCount++;
    step = new GuideSystem.Step(this.m_objGuidesData["7"]);
    step.n32Step = stepCount++;
    step.strId = "mazeGuide9";
    step.rightPerson = "102_0";
    step.rightName = m_strNpc_MingRen;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    this.m_objGuidesData["7"].AddStep(step);
  }

  //秘境引导战斗界面
  private void BuildGuide_8Data()
  {
    // Guide "8": three steps started by MazeStairsExplore once guide "7" is complete; step 3
    // matches m_LogicFinish 3 and reports "8_3".
    int stepCount = 1;

    GuideSystem.Step step = new GuideSystem.Step(m_objGuidesData["8"]);
    step.n32Step = stepCount++;
    step.strId = "mazeGuide1";
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.MazeStairsExplore;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["8"].AddStep(step);

    step =  new GuideSystem.Step(m_objGuidesData["8"]);
		step.n32Step = stepCount++;
    step.strId = "mazeGuide2";
    step.rightPerson = "102_0";
    step.rightName = m_strNpc_MingRen; 
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData ["8"].AddStep (step);

    step = new GuideSystem.Step(m_objGuidesData["8"]);
		step.n32Step = stepCount++;
    step.strId = "mazeGuide3";
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_1" : "m_0_1";
    step.leftName = UserData.Instance.Info.NickName; 
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData ["8"].AddStep (step);
  }

  private void BuildGuide_9Data()
  {
    // Guide "9": nine steps started by EnterMainUI or UserLevelUP once the level reaches its
    // priority of 11; step 9 reports "9_9".
    int stepCount = 1;

    GuideSystem.Step step = new GuideSystem.Step(m_objGuidesData["9"]);
		step.n32Step = stepCount++;
    step.strId = "arenaGuide1";  
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_1" : "m_0_1";
    step.leftName = UserData.Instance.Info.NickName;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.EnterMainUI;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["9"].AddStep(step);
    
		step = new GuideSystem.Step(m_objGuidesData["9"]);
		step.n32Step = stepCount++;
    step.strId = "arenaGuide2";  
    step.rightPerson = "106_0";
    step.rightName = m_strNpc_KaKaXi;
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["9"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["9"]);
		step.n32Step = stepCount++;
    step.strId = "arenaGuide3";        
    step.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_2" : "m_0_2";
    step.leftName = UserData.Instance.Info.NickName;
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["9"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["9"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/ClickArenaButton_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.EnterArena;
		m_objGuidesData ["9"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["9"]);
		step.n32Step = stepCount++;
    step.strId = "arenaGuide5";        
    step.rightPerson = "106_0";
    step.rightName = m_strNpc_KaKaXi;
		step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData["9"].AddStep (step);
		
    step = new GuideSystem.Step(m_objGuidesData["9"]);
		step.n32Step = stepCount++;
    step.strId = "arenaGuide6";  
    step.rightPerson = "106_0";
    step.rightName = m_strNpc_KaKaXi;
    step.opDialog = "Guide/White_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.Tap;
		m_objGuidesData ["9"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["9"]);
		step.n32Step = stepCount++;
    step.opDialog = "Guide/ClickRankButton_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.EnterRankBattleInterface;
		m_objGuidesData ["9"].AddStep (step);
	
    step = new GuideSystem.Step (m_objGuidesData ["9"]);
    step.n32Step = stepCount++;
    step.strId = "arenaGuide8";      
    step.rightPerson = "106_0";
    step.rightName = m_strNpc_KaKaXi;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData ["9"].AddStep (step);

    step = new GuideSystem.Step (m_objGuidesData ["9"]);
    step.n32Step = stepCount++;
    step.strId = "arenaGuide9";   
    step.rightPerson = "106_0";
    step.rightName = m_strNpc_KaKaXi;
    step.opDialog = "Guide/White_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData ["9"].AddStep (step);
  }



  private void BuildGuide_10Data()
  {
    // Guide "10": four steps started by LackOfCost once guide "2" is complete. Only the first
    // pauses the wrapper, which its own Stop resumes; step 4 reports "10_4".
    int stepCount = 1;

    GuideSystem.Step step = new GuideSystem.Step(m_objGuidesData["10"]);
    step.n32Step = stepCount++;
    step.strId = "cost引导第一句";
    step.opDialog = "Guide/Cost1_Dialog";
    step.startCondition = GuideCondition.LackOfCost;
    step.finishCondition = GuideCondition.Tap;
    step.bPauseUIonStart = true;
    m_objGuidesData["10"].AddStep(step);
    
    step = new GuideSystem.Step(m_objGuidesData["10"]);
    step.n32Step = stepCount++;
    step.strId = "cost引导第二句";    
    step.opDialog = "Guide/Cost2_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData["10"].AddStep(step);
    
    step = new GuideSystem.Step(m_objGuidesData["10"]);
    step.n32Step = stepCount++;
    step.strId = "cost引导第三句";        
    step.opDialog = "Guide/Cost2_Dialog";
    step.startCondition = GuideCondition.None;
    step.finishCondition = GuideCondition.Tap;
    m_objGuidesData ["10"].AddStep (step);

		step = new GuideSystem.Step(m_objGuidesData["10"]);
		step.n32Step = stepCount++;
    step.strId = "cost引导第四句";          
    step.opDialog = "Guide/Cost3_Dialog";
		step.startCondition = GuideCondition.None;
		step.finishCondition = GuideCondition.Tap;
    step.bResumeUIonFInish = true;
		m_objGuidesData ["10"].AddStep (step);
  }

  #endregion
  
  /// <summary>
  /// True only while no guide is queued or running.
  /// </summary>
  public bool IsShowActivityUI() 
  {
    return (m_queActiveGuides.Count == 0);
  }
    
	/// <summary>
	/// Builds the guide table once; later calls return early until Clear resets m_bInit. Each guide
	/// is added only while its stored fresh step is below its threshold, and a built guide starts
	/// from its first step because Activate resets the index. Example: a player whose award reply
	/// for guide "2" stored step 10 gets guide "2" again from step 1, and the step-9 request is
	/// skipped because 10 is above 9.
	/// </summary>
	public void InitGuideData()
	{
		if (m_bInit)
		{
			return;
		}
		// Clear empties both collections first, so no old guide or queue entry survives a rebuild.
		Clear();
		m_strNpc_MuYeWan = "木叶丸";
		m_strNpc_ZiLaiYe = "自来也";
		m_strNpc_MingRen = "鸣人";
		m_strNpc_KaKaXi = "卡卡西";

    // Guide "0" exists only while guide "1" is below step 2 and the "<UID>Antecedent" PlayerPrefs
    // key is missing, the same test OnFinish uses.
    if (UserData.Instance.Info.GetFreshStep("1") < 2 && !PlayerPrefs.HasKey(UserData.Instance.Info.UID + "Antecedent"))
    {
			GuideSystem.Guide guide = new GuideSystem.Guide();
			guide.m_strGuideID = "0";
			guide.m_strPrevious = null;
			guide.m_n32Priority = 1;
			guide.AddCondition (GuideCondition.BattleDialogue);
			guide.m_strStartUIPath = null;
      guide.m_LogicFinish = 12;
      guide.m_StepMax = 12;
			m_objGuidesData.Add(guide.m_strGuideID, guide);

			this.BuildGuide_0Data();

		}

    if (UserData.Instance.Info.GetFreshStep("1") < 21)
    {
      GuideSystem.Guide guide = new GuideSystem.Guide();
      guide.m_strGuideID = "1";
      guide.m_strPrevious = null;
      guide.m_n32Priority  = 1;
      guide.AddCondition (GuideCondition.EnterMainUI);
      guide.m_strStartUIPath = "MainInterface/MainInterface";
      guide.m_LogicFinish = 22;
      guide.m_StepMax = 22;
      m_objGuidesData.Add(guide.m_strGuideID, guide);
			
      this.BuildGuide_1Data();
    }
    
    if(UserData.Instance.Info.GetFreshStep("2") < 16)
    {
      GuideSystem.Guide guide = new GuideSystem.Guide();
      guide.m_strGuideID = "2";
      guide.m_strPrevious =  "1";
      guide.m_n32Priority  = 1;
      guide.AddCondition (GuideCondition.EnterMainUI);
      guide.AddCondition (GuideCondition.EnterMapUI);
      guide.m_strStartUIPath = "MapStage/MapUI";
      guide.m_LogicFinish = 16;
      guide.m_StepMax = 17;
      m_objGuidesData.Add(guide.m_strGuideID, guide);
			
      this.BuildGuide_2Data();
    }


    if (UserData.Instance.Info.GetFreshStep("3") < 17)
    {
      GuideSystem.Guide guide = new GuideSystem.Guide();
      guide.m_strGuideID = "3";
      guide.m_strPrevious = null;
      // Priority is also the minimum level, so guide "3" opens at level 4 under "en" and level 7
      // otherwise.
      if(Singleton<LanguageSystem>.Instance.CurrentLanguage == "en")
      {
        guide.m_n32Priority  = 4;
      }
      else
      {
        guide.m_n32Priority  = 7;
      }
      guide.AddCondition(GuideCondition.UserLevelUP);
      guide.AddCondition (GuideCondition.EnterMainUI);
      guide.m_strStartUIPath = "MainInterface/MainInterface";
      guide.m_LogicFinish = 18;
      guide.m_StepMax = 17;

      m_objGuidesData.Add(guide.m_strGuideID, guide);
			
      this.BuildGuide_3Data();
    }
      
    if (UserData.Instance.Info.GetFreshStep("4") < 9)
    {
      GuideSystem.Guide guide = new GuideSystem.Guide();
      guide.m_strGuideID = "4";
      guide.m_strPrevious = null;
      guide.m_n32Priority = 6;
      guide.AddCondition(GuideCondition.UserLevelUP);
      guide.AddCondition (GuideCondition.EnterMainUI);
      guide.m_strStartUIPath = "MainInterface/MainInterface";
      guide.m_LogicFinish = 9;
      guide.m_StepMax = 13;

      m_objGuidesData.Add(guide.m_strGuideID, guide);
			
      this.BuildGuide_4Data();
    }

    if (UserData.Instance.Info.GetFreshStep("5") < 16)
    {
      GuideSystem.Guide guide = new GuideSystem.Guide();
      guide.m_strGuideID = "5";
      guide.m_strPrevious = null;
      guide.m_n32Priority = 21;
      guide.AddCondition(GuideCondition.UserLevelUP);
      guide.AddCondition (GuideCondition.EnterMainUI);
      guide.m_strStartUIPath = "MainInterface/MainInterface";
      guide.m_LogicFinish = 16;
      guide.m_StepMax = 16;

      m_objGuidesData.Add(guide.m_strGuideID, guide);
			
      this.BuildGuide_5Data();
    }

    if (UserData.Instance.Info.GetFreshStep("6") < 5)
		{
			GuideSystem.Guide guide = new GuideSystem.Guide();
			guide.m_strGuideID = "6";
			// Needs guide "5" complete and level 21, and starts only on GetPiece.
			guide.m_strPrevious = "5";
			guide.m_n32Priority = 21;
			guide.AddCondition(GuideCondition.GetPiece);
      guide.m_LogicFinish = 5;
      guide.m_StepMax = 5;
			m_objGuidesData.Add(guide.m_strGuideID, guide);
			
      this.BuildGuide_6Data();
		}

    if (UserData.Instance.Info.GetFreshStep("7") < 7)
    {
      GuideSystem.Guide guide = new GuideSystem.Guide();
      guide.m_strGuideID = "7";
      guide.m_strPrevious = "2";
      guide.m_n32Priority = 1;
      // No start path, so Activate takes its guide-"7" branch and sends LoadMap instead of
      // navigating.
      guide.AddCondition(GuideCondition.MazeStageUnlock);

      guide.m_LogicFinish = 7;
      guide.m_StepMax = 7;
      m_objGuidesData.Add(guide.m_strGuideID, guide);
      this.BuildGuide_7Data();
    }

    if (UserData.Instance.Info.GetFreshStep("8") < 3)
    {
      GuideSystem.Guide guide = new GuideSystem.Guide();
      guide.m_strGuideID = "8";
      guide.m_strPrevious = "7";
      guide.m_n32Priority = 1;
      guide.AddCondition(GuideCondition.MazeStairsExplore);

      guide.m_LogicFinish = 3;
      guide.m_StepMax = 3;
      m_objGuidesData.Add(guide.m_strGuideID, guide);
      this.BuildGuide_8Data();
    }

    if (UserData.Instance.Info.GetFreshStep("9") < 9)
    {
      GuideSystem.Guide guide = new GuideSystem.Guide();
      guide.m_strGuideID = "9";
      guide.m_strPrevious = null;
      guide.m_n32Priority = 11;
      guide.AddCondition(GuideCondition.UserLevelUP);
      guide.AddCondition(GuideCondition.EnterMainUI);
      guide.m_strStartUIPath = "MainInterface/MainInterface";
      guide.m_LogicFinish = 9;
      guide.m_StepMax = 9;

      m_objGuidesData.Add(guide.m_strGuideID, guide);
      this.BuildGuide_9Data();
    }

    if (UserData.Instance.Info.GetFreshStep("10") < 4)
    {
      GuideSystem.Guide guide = new GuideSystem.Guide();
      guide.m_strGuideID = "10";
      guide.m_strPrevious = "2";
      guide.m_n32Priority = 1;
      guide.AddCondition(GuideCondition.LackOfCost);

      guide.m_LogicFinish = 4;
      guide.m_StepMax = 4;
      m_objGuidesData.Add(guide.m_strGuideID, guide);
      this.BuildGuide_10Data();
    }
    // Set only after every guide is built.
    m_bInit = true;
	}

	/// <summary>
	/// Drops all guides and the active queue, enables control and marks the system uninitialised,
	/// so OnEvent ignores events until InitGuideData runs again.
	/// </summary>
	public void Clear()
	{
		m_objGuidesData.Clear();
		m_queActiveGuides.Clear();
		UISystem.Instance.EnableControl(true);	
		m_bInit = false;
	}

	private void OnAckEditFresh(Response res)
	{
		if (res.NetError || !res.Success)
		{
			return;
		}
		DebugLog.Log("EditFresh " + res.Data.ToJson());
	}

	/// <summary>
	/// With a null wrapper, steps skip pausing, resuming and Control calls, since each of them
	/// checks for a wrapper first.
	/// </summary>
	public void OnEvent(GuideCondition condition)
	{
		this.OnEvent(condition, null);
	}

	/// <summary>
	/// Dispatches one event in three phases: the running guide handles it, then idle guides are
	/// tested for eligibility and queued, then the queue head is activated. Each phase sees the
	/// effects of the one before, so a single event can finish one guide and start another.
	/// </summary>
	public void OnEvent(GuideCondition condition, IUIWrapper wrapper)
	{
		if (!m_bInit)
		{
			DebugLog.LogError("Error: Receive event when GuideSystem is not Inited");
			return;
		}
        if (m_objGuidesData.Count == 0)
        {
            return;
        }
        
        // First phase: only the head guide receives the event; on Finish it is dequeued and
        // dropped from the dictionary, and control is enabled.
        if (m_queActiveGuides.Count > 0)
		{
			GuideSystem.Guide guide = this.m_queActiveGuides.Peek();
			if (guide.OnEvent(condition, wrapper) == GuideSystem.Result.Finish)
			{
				UISystem.Instance.EnableControl(true);	

				this.m_queActiveGuides.Dequeue();
				// Removing the entry is what marks the guide complete for IsGuideComplete and for
				// the m_strPrevious checks later in this same call.
				m_objGuidesData.Remove(guide.m_strGuideID);
      }
		}

		// Second phase: every guide that is neither running nor already queued is asked whether
		// this event can start it. Example: when guide "1" ends on ClickButtonAutoBattle, guide
		// "2" is past its prerequisite but does not list that condition, so it waits for the next
		// EnterMainUI or EnterMapUI.
		SortList<GuideSystem.Guide> sortList = new SortList<Guide>(new GuideComparer());
		foreach (KeyValuePair<string, GuideSystem.Guide> pair in this.m_objGuidesData)
		{
			if (!pair.Value.Active && !pair.Value.Prepared && pair.Value.OnEvent(condition, wrapper) == GuideSystem.Result.Active)
			{
				sortList.Add(pair.Value);
			}
		}
		for (int i = 0; i < sortList.Count; i++)
		{
			// Prepared is set before queueing so later events skip these guides in the second
			// phase; Activate clears it.
			sortList[i].Prepared = true;
			this.m_queActiveGuides.Enqueue(sortList[i]);
		}
		// Third phase: activates the head with the same event, so that event can also start the
		// head's first step. Activate always sets Active, so the loop ends once a head keeps
		// running; a head that finishes on activation is dequeued and the next one is tried.
		while (this.m_queActiveGuides.Count > 0 && !this.m_queActiveGuides.Peek().Active)
		{
			if (this.m_queActiveGuides.Peek().Activate(condition, wrapper) == GuideSystem.Result.Finish)
			{
				this.m_queActiveGuides.Dequeue();
			}
		}
	}
}
