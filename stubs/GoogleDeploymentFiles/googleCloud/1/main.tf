# Stand-in for the published store deployment: the store's hosts as a managed instance group.
variable "store_name" {}
variable "zone" {}
variable "machine_type" {}
variable "instance_count" {}
variable "vpc_name" {}
variable "sydavan_version" {}
variable "sydavan_license_key_secret_name" {}
variable "sydavan_license_key_secret_version" {}

resource "google_compute_instance_template" "host" {
  name_prefix  = "${var.store_name}-"
  machine_type = var.machine_type
  disk {
    source_image = "windows-cloud/windows-2022"
    boot         = true
  }
  network_interface {
    network = var.vpc_name
    access_config {}
  }
  metadata = {
    __sydavan_store_name     = var.store_name
    __sydavan_version        = var.sydavan_version
    __sydavan_instance_group = "${var.store_name}-ig"
    __sydavan_metadata       = "1,723,724,720,721,722"
    startup-script           = templatefile("startup_install.sh.tftpl", { secret = var.sydavan_license_key_secret_name, version = var.sydavan_license_key_secret_version })
    shutdown-script          = file("shutdown_script.sh")
  }
}

resource "google_compute_instance_group_manager" "hosts" {
  name               = "${var.store_name}-ig"
  zone               = var.zone
  base_instance_name = var.store_name
  target_size        = var.instance_count
  version {
    instance_template = google_compute_instance_template.host.id
  }
}
