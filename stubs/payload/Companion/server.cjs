Stand-in for the companion's local server script in the setup's payload; a release build packs the published application instead.
