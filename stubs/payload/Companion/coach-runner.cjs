Stand-in for the companion's coach runner script in the setup's payload; a release build packs the published application instead.
