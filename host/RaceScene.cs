using UnityEngine;

public static partial class Scenes
{
    static void BuildRace()
    {
        SprintGameplayManager playMan = new GameObject("SprintGameplayManager").AddComponent<SprintGameplayManager>();

        GameObject player = new GameObject("PlayerVehicle") { tag = "Player" };
        Rigidbody rb = player.AddComponent<Rigidbody>();
        rb.mass = 100f;
        VehicleMovement vm = player.AddComponent<VehicleMovement>();
        VehicleCollision vc = player.AddComponent<VehicleCollision>();
        player.AddComponent<PlayerInput>();
        player.AddComponent<FollowAndDriftPFXController>();
        player.AddComponent<VehicleMovementSchemes>();
        GameObject body = new GameObject("Body");
        body.transform.SetParent(player.transform, false);
        VehicleAnimationController anim = body.AddComponent<VehicleAnimationController>();
        body.AddComponent<VehicleFakeDrift>();
        vm.vehicleRB = rb;
        vc.vehicleRB = rb;
        vm.vehicleAnimatorController = anim;
        vm.orderedGearSpeeds = new[] { 20f, 26f, 32f, 38f, 44f, 50f };
        vm.orderedTurningAngles = new[] { 200f, 190f, 180f, 170f, 160f, 150f };
        vm.orderedAccelTimes = new[] { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f };
        vm.orderedDecelTimes = new[] { 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f };
        Set(vm, "downMask", new LayerMask { value = 1 });

        BuildRaceStage(playMan, vm);
        new GameObject("ReplayRecorder").AddComponent<ReplayRecorder>();
        GarageManager garage = new GameObject("GarageManager").AddComponent<GarageManager>();
        Set(garage, "vehicleParentObj", body);
        BuildRaceEditorSettings();
        BuildRaceOnboarding();
    }
}
