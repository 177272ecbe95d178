Placeholder: stands in for the bundled file Sense-Common.ps1.
