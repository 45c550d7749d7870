/*
 * Adds a spotlight to the trap's hit. When an animator named "Hit" starts, the spotlight at
 * Flow/Element1/Spotlight is shown and played along with its UFOSpotlight script. When such an
 * animator stops, all three are turned off and the spotlight is rewound to frame 0. The base
 * handlers run first, so the trap's own state changes happen before the spotlight changes.
 */
using App.Game.Flows;
using IxneTro;
using UnityEngine;
using PelneTra;

namespace App.Game.Actions.Traps
{
  public class UFODancePartyTrapController : TrapController
  {
    #region Properties

    protected MeshAnimator Spotlight { get; set; }
    protected UFOSpotlight SpotlightScript { get; set; }
    #endregion

    #region IActionControllerDelegate
    public override void OnMeshAnimatorStop(MeshAnimator animator)
    {
      base.OnMeshAnimatorStop(animator);

      if (animator.name == "Hit")
      {
        SpotlightScript.enabled = false;
        Spotlight.GetComponent<MeshRenderer>().enabled = false;
        Spotlight.Stop();
        Spotlight.Jump(0);
      }
    }

    public override void OnMeshAnimatorPlay(MeshAnimator animator)
    {
      base.OnMeshAnimatorPlay(animator);

      if (animator.name == "Hit")
      {
        SpotlightScript.enabled = true;
        Spotlight.GetComponent<MeshRenderer>().enabled = true;
        Spotlight.Play();
      }
    }

    #endregion

    #region MonoBehaviour
    public override void Awake()
    {
      base.Awake();

      // The path is fixed, so Awake fails when that child or its MeshAnimator is missing.
      Spotlight = transform.Find("Flow/Element1/Spotlight").GetComponent<MeshAnimator>();
      SpotlightScript = Spotlight.GetComponent<UFOSpotlight>();
    }

    #endregion
  }
}
