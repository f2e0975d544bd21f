/*
 * Squashes a UI bubble against whichever of four wall edge colliders it hits and re-aims its
 * bounce. Each accepted hit slows the body, moves the rect pivot to the struck side without
 * shifting the drawn rect, and runs a DOTween squeeze whose X chain then resets the pivot to (0,0)
 * and restores full speed. The static canCollide flag, shared by every instance, blocks further
 * hits until AllowCollision reopens it half a second later. A top-wall hit sets stopCollision,
 * which keeps that gate closed.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SqueezeBubbleOnCollision : MonoBehaviour
{
    /// <summary>
    /// Static, so one bubble's squeeze also blocks collision handling on every other instance.
    /// </summary>
    public static bool canCollide         = true;
    public static bool stopCollision = false;

    [SerializeField] private Rigidbody2D     rb;
    [SerializeField] private EdgeCollider2D  LeftWall;
    [SerializeField] private EdgeCollider2D  RightWall;
    [SerializeField] private EdgeCollider2D  TopWall;
    [SerializeField] private EdgeCollider2D  BottomWall;

    void OnCollisionEnter2D(Collision2D other)
    {
        if (!canCollide) return;
        // Cleared on each accepted hit, so only a top-wall hit within this squeeze can keep the
        // gate shut afterwards.
        stopCollision = false;
        if ((Experiments.BubblePop == 1 || Experiments.BubblePop == 2) || ((Experiments.BubblePop == 3 ||
                                                                      Experiments.BubblePop == 4) &&
                                                                     BubblePopDataManager.PspnBubblePopSoundSwitch != 0))
        {
            SoundController.data.PlayBubbleBounce();
        }
        
        // The cast throws if this object carries a plain Transform rather than a RectTransform.
        RectTransform rt = (RectTransform)transform;
        
        
        // Slow drift (0.5 per axis) while squeezing; full speed comes back only when the X tween
        // chain finishes.
        SetSpeed(other, 0.5f, 0.5f);
        
        if (other.collider == RightWall)
        {
            Vector2 pivot = new Vector2(1.1f, 0.5f);
            SetPivot(rt, pivot, other);

            // The X chain takes 0.4 s plus 0.5 s and owns the follow-up steps; the Y tweens only
            // mirror the shape.
            transform.DOScaleX(0.8f, 0.4f).OnComplete(() =>
            {
                transform.DOScaleX(1f, 0.5f).OnComplete(() =>
                {
                    // Reassigns the captured pivot, so the reset to the corner (0,0) happens only
                    // after the squeeze.
                    pivot = new Vector2(0f, 0.0f);
                    SetPivot(rt, pivot, other);
                    SetSpeed(other);
                    StartCoroutine(AllowCollision());
                });
            });

            transform.DOScaleY(1.2f, 0.4f).OnComplete(() =>
            {
                transform.DOScaleY(1f, 0.5f);
            });

            // Closed after the tweens are queued; the completion callback reopens it through
            // AllowCollision.
            canCollide = false;
        }
        else if (other.collider == LeftWall)
        {
            Vector2 pivot = new Vector2(0f, 0.5f);
            SetPivot(rt, pivot, other);

            transform.DOScaleX(0.8f, 0.4f).OnComplete(() =>
            {
                transform.DOScaleX(1f, 0.5f).OnComplete(() =>
                {
                    pivot = new Vector2(0f, 0.0f);
                    SetPivot(rt, pivot, other);
                    SetSpeed(other);
                    StartCoroutine(AllowCollision());
                });
            });

            transform.DOScaleY(1.2f, 0.4f).OnComplete(() =>
            {
                transform.DOScaleY(1f, 0.5f);
            });

            canCollide = false;
        }
        else if (other.collider == TopWall)
        {
            Vector2 pivot = new Vector2(0.5f, 1.1f);
            SetPivot(rt, pivot, other);

            transform.DOScaleX(1.2f, 0.4f).OnComplete(() =>
            {
                transform.DOScaleX(1f, 0.5f).OnComplete(() =>
                {
                    pivot = new Vector2(0f, 0.0f);
                    SetPivot(rt, pivot, other);
                    SetSpeed(other);
                    StartCoroutine(AllowCollision());
                });
            });

            transform.DOScaleY(0.8f, 0.4f).OnComplete(() =>
            {
                transform.DOScaleY(1f, 0.5f);
            });

            canCollide = false;
        }
        else if (other.collider == BottomWall)
        {
            Vector2 pivot = new Vector2(0.5f, 0f);
            SetPivot(rt, pivot, other);

            transform.DOScaleX(1.2f, 0.4f).OnComplete(() =>
            {
                transform.DOScaleX(1f, 0.5f).OnComplete(() =>
                {
                    pivot = new Vector2(0f, 0.0f);
                    SetPivot(rt, pivot, other);
                    SetSpeed(other);
                    StartCoroutine(AllowCollision());
                });
            });

            transform.DOScaleY(0.8f, 0.4f).OnComplete(() =>
            {
                transform.DOScaleY(1f, 0.5f);
            });

            canCollide = false;
        }
    }

    /// <summary>
    /// Defaults give the full post-bounce speed; each wall forces the away-from-wall sign on one
    /// axis and keeps the other axis's current sign.
    /// </summary>
    private void SetSpeed(Collision2D other, float velX = 2, float velY = 2.5f)
    {
        // A stopped body is left stopped.
        if (rb.velocity == Vector2.zero) return;
        if (other.collider == LeftWall)
        {
            if (rb.velocity.y > 0f)
            {
                rb.velocity = new Vector2(velX, velY);
            }
            else
            {
                rb.velocity = new Vector2(velX, -velY);
            }
        }

        if (other.collider == RightWall)
        {
            if (rb.velocity.y > 0f)
            {
                rb.velocity = new Vector2(-velX, velY);
            }
            else
            {
                rb.velocity = new Vector2(-velX, -velY);
            }
        }

        if (other.collider == TopWall)
        {
            // Only the default call matches 2.5: 2.5 + 4 gives a downward speed of 6.5 and sets
            // stopCollision; the slowed 0.5 call just gives (0, -0.5).
            if (velY == 2.5f)
            {
                velY += 4;
                stopCollision = true;
            }
            rb.velocity = new Vector2(0f, -velY);
        }

        if (other.collider == BottomWall)
        {
            if (rb.velocity.x > 0f)
            {
                rb.velocity = new Vector2(velX, velY);
            }
            else
            {
                rb.velocity = new Vector2(-velX, velY);
            }
        }
    }

    private void SetPivot(RectTransform rectTransform, Vector2 pivot, Collision2D other)
    {
        if (rectTransform == null) return;
        var size = rectTransform.rect.size;

        var deltaPivot = rectTransform.pivot - pivot;
        // Offsets the position by the pivot change times the size, e.g. pivot 0.5→1.1 on a
        // 100-wide rect gives deltaPosition.x = -60, so localPosition.x gains 60 and the rect
        // stays in place.
        var deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);

        // Pivot and position change together, and only while moving.
        if (rb.velocity != Vector2.zero)
        {
            rectTransform.pivot = pivot;
            rectTransform.localPosition -= deltaPosition;
        }
    }

    private IEnumerator AllowCollision()
    {
        yield return new WaitForSeconds(0.5f);
        // After a top-wall hit, or if the body has stopped, canCollide stays false.
        if (stopCollision || rb.velocity == Vector2.zero) yield break;
        canCollide = true;
    }
}
