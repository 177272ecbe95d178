Placeholder: stands in for the bundled file tls-helper.ps1.
