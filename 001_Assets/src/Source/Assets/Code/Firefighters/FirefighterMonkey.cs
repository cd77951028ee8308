/*
 * A firefighter driven by a three-state machine in FixedUpdate. In RUNNING it pushes right with
 * the cannon off. Once the cannon has a target after half a second, it switches to ACTIVE. In
 * ACTIVE it sprays while closing to walkDistanceFromFire. It enters RETURNING when the target is
 * gone or changes, or once activeTime has elapsed. In RETURNING it flips, changes layer and pushes
 * left. Start hands the body to the cannon via init, which the cannon needs before it can target
 * anything.
 */
using com.beltelor.TLPLib.Extensions;
using UnityEngine;

namespace Assets.Code.Firefighters {
  class FirefighterMonkey : MonoBehaviour {
    public float maxSpeed = 20;
    public float force = 10;
    public float activeTime = 5f;
    public float brakeRatio = 1f;
    public float walkDistanceFromFire = 17f;
    public Rigidbody2D body;
    public FirefighterCannon cannon;

    float timeElapsed;
    State curState = State.RUNNING;
    Collider2D cannonTarget;

    void changeState(State nextState) {
      // Re-entering the current state is a no-op, so the flip and layer change in RETURNING happen
      // only once.
      if (nextState == curState) return;
      curState = nextState;
      switch (nextState) {
        case State.RUNNING:
          break;
        case State.ACTIVE:
          // The target at activation is remembered, so if the cannon switches to another fire the
          // monkey returns instead of chasing it.
          cannonTarget = cannon.activeTarget;
          break;
        case State.RETURNING:
          var scale = transform.localScale;
          scale.x *= -1;
          transform.localScale = scale;
          gameObject.setLayerRecursively((int) unity_setting_handles.Layers.Enemy);
          break;
      }
    }

    void Start() {
      cannon.init(body);
    }

    enum State {
      RUNNING, ACTIVE, RETURNING
    }

    void FixedUpdate() {
      timeElapsed += Time.fixedDeltaTime;
      // This overrides every other state once the time runs out, whatever the cannon is doing.
      if (timeElapsed > activeTime) {
        changeState(State.RETURNING);
      }

      if (curState == State.RUNNING) {
        goForward();
        if (cannon.activeTarget && timeElapsed > .5f) {
          changeState(State.ACTIVE);
        }
        cannon.enableCannon(false);
      } else if (curState == State.ACTIVE) {
        cannon.enableCannon(true);
        if (!cannon.activeTarget || cannon.activeTarget != cannonTarget) {
          changeState(State.RETURNING);
        } else {
          // It keeps walking while the fire is more than the given distance ahead on x, for
          // example 17 units by default, and brakes once it is closer.
          if (cannon.activeTarget.transform.position.x - transform.position.x > walkDistanceFromFire) {
            goForward();
          } else {
            stop();
          }
        }
      } else if (curState == State.RETURNING) {
        cannon.enableCannon(false);
        // Force is added only while the leftward speed is below maxSpeed. This limits acceleration
        // but is not a hard speed cap.
        if (body.velocity.x > -maxSpeed) {
          body.AddForce(new Vector2(-force, 0f));
        }
      }
    }

    void stop() {
      // The braking force is proportional to the current x velocity. For example, v = 5 with
      // brakeRatio 1 applies -5.
      body.AddForce(new Vector2(-body.velocity.x * brakeRatio, 0f));
    }

    void goForward() {
      if (this.body.velocity.x < maxSpeed) {
        this.body.AddForce(new Vector2(force, 0f));
      }
    }
  }
}
