using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour
{
  public Transform target;
  
  void Start()
  {
    // This Sequence animation has the following:
    // >> Moves the target to 2 on the Y
    // >> JOINS a DORotate of 1 second to the previous tween, rotating to 135 on the Y
    // >> Scales the target to 0.2 on the Y
    // >> Moves the target by 4 on the X (relative, inserted at the start and lasting the whole Sequence)
    // >> The whole Sequence is then set to Loop 4 times, Yoyo style
    Sequence mySequence = DOTween.Sequence();
    // Runs 0 to 1 second; the Join below shares that span, and the scale append runs 1 to 2.
    mySequence.Append(target.DOMoveY(2, 1));
    mySequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));
    mySequence.Append(target.DOScaleY(0.2f, 1));
    // Inserted at 0 with the current Duration (2 seconds), so it must follow the appends to span
    // the whole Sequence.
    mySequence.Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative());
    mySequence.SetLoops(4, LoopType.Yoyo);
  }
}
